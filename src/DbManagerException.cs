/*
 * Raised by DbManager for wrong-thread access and a second default connection; the protected
 * constructor serves deserialization.
 */
using System;
using System.Runtime.Serialization;

namespace dradelor.Database
{
	[Serializable]
	public class DbManagerException:ApplicationException
	{
		public DbManagerException (string message):base(message)
		{
		}

		protected DbManagerException (SerializationInfo info, StreamingContext context):base(info, context)
		{
		}
	}
}
