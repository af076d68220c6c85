using System;
using System.Collections;

namespace SimpleControls.SimpleDatabase
{
    /// <summary>
    /// Keeps fields in list order and also finds them by FieldName through a name-to-index table
    /// kept up to date by the OnInsert, OnRemove and OnSet hooks, and rebuilt after every insert,
    /// remove and clear, because these move the later fields.
    /// </summary>
    public class DbFieldCollection : CollectionBase
    {
        private Hashtable _nameToIndex;
        public DbFieldCollection()
        {
            _nameToIndex = new Hashtable();
        }
        public DbField this[int index]
        {
            get { return (DbField)List[index]; }
            set { List[index] = value; }
        }
        public DbField this[string fieldName]
        {
            get
            {
                int i = IndexOf(fieldName);
                if (i < 0)
                    return null;
                else
                    return (DbField)List[i];
            }
            // The name must already be in the collection, or IndexOf gives -1 and the list access
            // throws. This setter never adds a new field.
            set
            {
                int i = IndexOf(fieldName);
                List[i] = value;
            }
        }
        public int Add(DbField value)
        {
            return (List.Add(value));
        }
        public int IndexOf(DbField value)
        {
            return (List.IndexOf(value));
        }
        public int IndexOf(string fieldName)
        {
            int retVal = -1;
            if (_nameToIndex.ContainsKey(fieldName))
            {
                retVal = (int)_nameToIndex[fieldName];
            }
            return retVal;
        }
        public void Insert(int index, DbField value)
        {
            List.Insert(index, value);
        }
        public void Remove(DbField value)
        {
            List.Remove(value);
        }
        public bool Contains(DbField value)
        {
            return (List.Contains(value));
        }
        protected override void OnInsert(int index, Object value)
        {
            DbField dbField = (DbField)value;
            // Runs before the item enters the list. A duplicate or null FieldName makes
            // Hashtable.Add throw, so the insert is rejected and the list stays unchanged.
            _nameToIndex.Add(dbField.FieldName, index);
        }
        protected override void OnRemove(int index, Object value)
        {
            DbField dbField = (DbField)value;
            _nameToIndex.Remove(dbField.FieldName);
        }
        protected override void OnSet(int index, Object oldValue, Object newValue)
        {
            DbField oldDbField = (DbField)oldValue;
            DbField newDbField = (DbField)newValue;
            // A new name is added before the old one goes, so a name taken by another field throws
            // with the table unchanged. The same name keeps its index.
            if (oldDbField.FieldName != newDbField.FieldName)
            {
                _nameToIndex.Add(newDbField.FieldName, index);
                _nameToIndex.Remove(oldDbField.FieldName);
            }
        }
        protected override void OnInsertComplete(int index, Object value)
        {
            Reindex();
        }
        protected override void OnRemoveComplete(int index, Object value)
        {
            Reindex();
        }
        protected override void OnClearComplete()
        {
            Reindex();
        }
        private void Reindex()
        {
            _nameToIndex.Clear();
            for (int i = 0; i < List.Count; i++)
                _nameToIndex.Add(((DbField)List[i]).FieldName, i);
        }
    }
}
