/*
 * Captures a data source's capability description from the ADO.NET DataSourceInformation schema
 * collection into read-only properties. Both constructors end in Fill, which reads the
 * collection's first row once; nothing is refreshed afterwards. One constructor uses a connection
 * the caller supplies, the other borrows one from a Db object and hands it back through
 * CloseConnection.
 */
using System.Data;
using System.Data.Common;

namespace SimpleControls.SimpleDatabase
{
	/// <summary>
	/// Summary description for DataSourceInfo.
	/// </summary>
	public class DataSourceInfo
	{
		#region ' Exposed as public members '
		/// <summary>
		/// Fields are written only by Fill, during construction, and surfaced through the getters
		/// below.
		/// </summary>
		private string _compositeIdentifierSeparatorPattern;
		private string _dataSourceProductName;
		private string _dataSourceProductVersion;
		private string _dataSourceProductVersionNormalized;
		private GroupByBehavior _groupByBehavior;
		private string _identifierPattern;
		private IdentifierCase _identifierCase;
		private bool _orderByColumnsInSelect;
		private string _parameterMarkerFormat;
		private string _parameterMarkerPattern;
		private int _parameterNameMaxLength;
		private string _parameterNamePattern;
		private string _quotedIdentifierPattern;
		private IdentifierCase _quotedIdentifierCase;
		private string _statementSeparatorPattern;
		private string _stringLiteralPattern;
		private SupportedJoinOperators _supportedJoinOperators;


		public string CompositeIdentifierSeparatorPattern
		{
			get { return _compositeIdentifierSeparatorPattern; }
		}
		public string DataSourceProductName
		{
			get { return _dataSourceProductName; }
		}
		public string DataSourceProductVersion
		{
			get { return _dataSourceProductVersion; }
		}
		public string DataSourceProductVersionNormalized
		{
			get { return _dataSourceProductVersionNormalized; }
		}
		public GroupByBehavior GroupByBehavior
		{
			get { return _groupByBehavior; }
		}
		public string IdentifierPattern
		{
			get { return _identifierPattern; }
		}
		public IdentifierCase IdentifierCase
		{
			get { return _identifierCase; }
		}
		public bool OrderByColumnsInSelect
		{
			get { return _orderByColumnsInSelect; }
		}
		public string ParameterMarkerFormat
		{
			get { return _parameterMarkerFormat; }
		}
		public string ParameterMarkerPattern
		{
			get { return _parameterMarkerPattern; }
		}
		public int ParameterNameMaxLength
		{
			get { return _parameterNameMaxLength; }
		}
		public string ParameterNamePattern
		{
			get { return _parameterNamePattern; }
		}
		public string QuotedIdentifierPattern
		{
			get { return _quotedIdentifierPattern; }
		}
		public IdentifierCase QuotedIdentifierCase
		{
			get { return _quotedIdentifierCase; }
		}
		public string StatementSeparatorPattern
		{
			get { return _statementSeparatorPattern; }
		}
		public string StringLiteralPattern
		{
			get { return _stringLiteralPattern; }
		}
		public SupportedJoinOperators SupportedJoinOperators
		{
			get { return _supportedJoinOperators; }
		}
		#endregion

		#region ' Fill '
		/// <summary>
		/// Reads one row and copies each column into its field, passing a fallback for every
		/// column: empty string for text, false or 0 for scalars, and Unknown or None for the
		/// enums.
		/// </summary>
		private void Fill(DbConnection cn)
		{
			DataTable dtSchema =  cn.GetSchema("DataSourceInformation");
			// An empty schema table makes this indexing throw rather than leaving the fields at
			// defaults.
			DataRow dr = dtSchema.Rows[0];
			_compositeIdentifierSeparatorPattern = SimpleUtils.IfNull(dr["CompositeIdentifierSeparatorPattern"], string.Empty) ;
			_dataSourceProductName = SimpleUtils.IfNull(dr["DataSourceProductName"], string.Empty) ;
			_dataSourceProductVersion = SimpleUtils.IfNull(dr["DataSourceProductVersion"], string.Empty) ;
			// In GroupByBehavior.GetType() the name binds to the property, so GetType() runs on
			// its current value and yields the enum type, while GroupByBehavior.Unknown binds to
			// the enum type itself; the same pattern repeats for IdentifierCase and
			// SupportedJoinOperators.
			_groupByBehavior = (GroupByBehavior)SimpleUtils.IfNull(dr["GroupByBehavior"], GroupByBehavior.GetType(), GroupByBehavior.Unknown);
			_dataSourceProductVersionNormalized = SimpleUtils.IfNull(dr["DataSourceProductVersionNormalized"] , string.Empty) ;
			_identifierCase = (IdentifierCase)SimpleUtils.IfNull(dr["IdentifierCase"], IdentifierCase.GetType(), IdentifierCase.Unknown);
			_identifierPattern = SimpleUtils.IfNull(dr["IdentifierPattern"] , string.Empty) ;
			_orderByColumnsInSelect = SimpleUtils.IfNull(dr["OrderByColumnsInSelect"], false);
			_parameterMarkerFormat = SimpleUtils.IfNull(dr["ParameterMarkerFormat"], string.Empty);
			_parameterMarkerPattern = SimpleUtils.IfNull(dr["ParameterMarkerPattern"] , string.Empty) ;
			_parameterNameMaxLength = SimpleUtils.IfNull(dr["ParameterNameMaxLength"], 0);
			_parameterNamePattern = SimpleUtils.IfNull(dr["ParameterNamePattern"] , string.Empty);
			_quotedIdentifierCase = (IdentifierCase)SimpleUtils.IfNull(dr["QuotedIdentifierCase"],IdentifierCase.GetType(), IdentifierCase.Unknown);
			_quotedIdentifierPattern = SimpleUtils.IfNull(dr["QuotedIdentifierPattern"] , string.Empty) ;
			_statementSeparatorPattern = SimpleUtils.IfNull(dr["StatementSeparatorPattern"] , string.Empty) ;
			_stringLiteralPattern = SimpleUtils.IfNull(dr["StringLiteralPattern"] , string.Empty) ;
			_supportedJoinOperators = (SupportedJoinOperators)SimpleUtils.IfNull(dr["SupportedJoinOperators"] , SupportedJoinOperators.GetType(), SupportedJoinOperators.None);
		}
		#endregion

		#region ' Constructor '
		/// <summary>
		/// The caller's connection is neither opened nor closed here; it must already be in a state
		/// where GetSchema succeeds.
		/// </summary>
		public DataSourceInfo(DbConnection cn)
		{
			Fill(cn);
		}
		public DataSourceInfo(Db db)
		{
			DbConnection cn = null ;
			try
			{
				cn =  db.GetConnection() ;
				Fill(cn);
			}
			catch 
			{
				// Rethrows the original exception with its stack trace intact, after which the
				// finally block still runs.
				throw;
			}
			finally
			{
				// Runs whether or not Fill succeeded, so the borrowed connection goes back to db;
				// if GetConnection itself threw, cn is still null when passed here.
				db.CloseConnection(cn);
			}
		}
		#endregion

	}
}
