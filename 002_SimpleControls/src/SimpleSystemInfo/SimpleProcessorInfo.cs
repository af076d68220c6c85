/*
 * Reads processor details through WMI's Win32_Processor class, querying once and caching the
 * instance collection in a static field for later calls. A failed query is swallowed and leaves
 * the cache null. The query is then tried again on the next access, and callers see empty or null
 * results instead of exceptions.
 */
using System.Management;

namespace SimpleControls.SimpleSystemInfo
{
	public class SimpleProcessorInfo
	{

		#region Private Members
		private static ManagementObjectCollection _processorInfo;

		#endregion

		#region Public Static Readonly Properties

		#region ProcessorInfo

		public static ManagementObjectCollection ProcessorInfo
		{
			get
			{
				if( _processorInfo==null )
				{
					try
					{
						_processorInfo=new ManagementClass("Win32_Processor").GetInstances();
					}
					catch{}
				}
				return _processorInfo;
			}
		}

		#endregion

		#endregion

		#region Public Static Methods
		
		#region GetProcessorId

		public static string GetProcessorId()
		{
			string id=string.Empty;
			if( ProcessorInfo==null )
				return id;
			try
			{
				foreach( ManagementObject mo in ProcessorInfo )
				{
					// Returns the first non-empty ProcessorId, so later processors are skipped
					// once one is found.
					if( string.IsNullOrEmpty(id) )
					{
						id=SimpleUtils.IfNull( mo.Properties["ProcessorId"].Value, string.Empty );
						if( !string.IsNullOrEmpty(id) )
							break;
					}
				}
			}
			catch{}
			return id;
		}

		#endregion

		#region GetProcessorIds

		public static string[] GetProcessorIds()
		{
			if( ProcessorInfo==null )
				return null;
			// Slots stay null for any processor not reached before an exception.
			string[] ids=new string[ProcessorInfo.Count];
			try
			{
				int i=0;
				foreach( ManagementObject mo in ProcessorInfo )
				{
					ids[i]=SimpleUtils.IfNull( mo.Properties["ProcessorId"].Value, string.Empty );
					i++;
				}
			}
			catch{}
			return ids;
		}

		#endregion

		#endregion

		#region Public Static Readonly Properties

		#region ProcessorCount

		public static int ProcessorCount
		{
			get
			{
				return ProcessorInfo==null ? 0 : ProcessorInfo.Count;
			}
		}

		#endregion

		#endregion
			
	}
}
