/*
 * Hands out named database connections per thread. Each thread has its own manager in a
 * thread-static field, while the parsed configuration list is static, shared and loaded once under
 * a lock unless a reload is forced. Connections are built on first lookup from that list and
 * cached by name.
 */
using System;
using System.Data;
using System.Threading;
using System.Collections;
using System.Collections.Specialized;
using System.Configuration;
using System.Web;

namespace dradelor.Database
{
	public class DbManager : IEnumerable
	{
		[ThreadStatic]
		static private DbManager		instance = null;
		static private ArrayList		_config=null;

		private Thread					thread;
		private IDbConnection			defaultConnection = null;
		private ListDictionary			connections = new ListDictionary();
		static object					_locker=new object();

		public DbManager()
		{
		}

		public static DbManager Get()
		{
			if (instance!=null)
			{
				return instance;
			}

			instance = new DbManager();
			instance.Configure(false);
			instance.Init();
			return instance;
		}

		public void Init()
		{
			// Binds this manager to the current thread: it becomes that thread's instance and the
			// only thread the indexer accepts.
			instance=this;
			thread=Thread.CurrentThread;
		}

		#region connection creation and access 
		public IDbConnection CreateConnection (ConnectionInfo info)
		{
			IDbConnection conn = (IDbConnection) Activator.CreateInstance(info.ConnectionType);
			conn.ConnectionString = info.ConnectionString;

			if (info.IsDefault)
			{
				// A second default connection reaching this point throws before anything is
				// cached.
				if (defaultConnection!=null)
				{
					throw new DbManagerException("Default connection is already registered.");
				}
				defaultConnection=conn;
			}
			
			// ListDictionary.Add throws if a connection with this name is already cached.
			connections.Add(info.Name,conn);
			return conn;

		}

		public IDbConnection this[string name]
		{
			get 
			{
				if (thread != Thread.CurrentThread)
				{
					throw new DbManagerException("DbManager called for incorrect thread");
				}

				// Null or any casing of default returns the cached default, or else builds the
				// first IsDefault entry in configuration order.
				if (name==null || name.ToLower()=="default")
				{
					if (defaultConnection!=null) 
					{
						return defaultConnection;
					}
					else 
					{
						foreach(ConnectionInfo node in _config)
						{
							if (node.IsDefault) 
							{
								return CreateConnection(node);
							}
						}
					}
				}
				
				IDbConnection conn = (name==null)?null:(IDbConnection)connections[name];

				if (conn==null)
				{
					// search configuration file
					foreach (ConnectionInfo node in _config)
					{
						if (node.Name==name)
						{
							conn=CreateConnection(node);
							break;
						}
					}
				}
				
				return conn;
			}
			set 
			{
				if (thread!=Thread.CurrentThread) 
				{
					throw new DbManagerException("DbManager called for incorrect thread");
				}
				// Only the name cache changes; an existing defaultConnection still wins for
				// default lookups.
				connections[name]=value;
			}
		}

		public IDbConnection Default 
		{
			get
			{
				return (defaultConnection!=null)?defaultConnection:this["default"];
			}
		}
		#endregion

		#region configuration
		public void Configure(bool forceReload) 
		{
			lock(_locker)
			{
				if (_config==null||forceReload) 
				{
					_config=(ArrayList)ConfigurationSettings.GetConfig("dradelor.Database");
				}
			}
		}
		#endregion

		#region IEnumerable Members

		public IEnumerator GetEnumerator()
		{
			return connections.GetEnumerator();
		}

		#endregion
	}

}
