/*
 * One connection entry as read from configuration by Configurator.
 */
using System;

namespace dradelor.Database
{
	public struct ConnectionInfo
	{
		public string	Name;
		public string	ConnectionString;
		public bool		IsDefault;
		public Type		ConnectionType;
	}
}
