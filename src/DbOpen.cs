/*
 * Opens a connection for a using block only if it was closed, and on Dispose closes it only in
 * that case; repeated Dispose calls do nothing.
 */
using System;
using System.Data;

namespace dradelor.Database
{
	public class DbOpen : IDisposable
	{
		IDbConnection _connection;
		private bool _wasOpened=false;
		private bool _disposed=false;
		public DbOpen (IDbConnection connection)
		{
			if (connection.State==ConnectionState.Closed)
			{
				connection.Open();
				_connection = connection;
				_wasOpened=true;
			}
		}

		#region IDisposable Members

		public void Dispose()
		{
			if (_disposed) 
			{
				return;
			}

			_disposed=true;
			if (_wasOpened)
			{
				_connection.Close();
			}
		}

		#endregion
	}
}
