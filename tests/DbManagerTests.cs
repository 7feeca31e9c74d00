/*
 * Exercises DbManager against its configuration section, where Fresh calls Init before
 * Configure(false) and tests read connections by name. The loaded entries sit in the static
 * _config list reached by reflection. Because that list is shared across managers and tests, a
 * test that replaces it must reload it with Configure(true).
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.Reflection;
using System.Threading;
using Xunit;

namespace dradelor.Database.Tests
{
	public class DbManagerTests
	{
		static readonly FieldInfo config = typeof(DbManager).GetField("_config", BindingFlags.NonPublic | BindingFlags.Static);

		static DbManager Fresh()
		{
			DbManager manager = new DbManager();
			manager.Init();
			manager.Configure(false);
			return manager;
		}

		[Fact]
		public void ConfigurationSectionCreatesAndCachesConnections()
		{
			DbManager manager = Fresh();
			IDbConnection main = manager["main"];
			Assert.Equal("SqliteConnection", main.GetType().Name);
			Assert.Equal("Data Source=:memory:", main.ConnectionString);
			Assert.Same(main, manager["main"]);
			Assert.IsType<SqlConnection>(manager["upper"]);
			Assert.Equal("Server=upper", manager["upper"].ConnectionString);
			// An unknown name yields null, while "bad" throws instead of returning null.
			Assert.Null(manager["nosuch"]);
			Assert.ThrowsAny<Exception>(() => manager["bad"]);
		}

		[Fact]
		public void DefaultIsTheEntryMarkedExactlyTrue()
		{
			DbManager manager = Fresh();
			IDbConnection main = manager.Default;
			Assert.Equal("Data Source=:memory:", main.ConnectionString);
			// Both null and "DEFAULT" resolve to the very same default connection object.
			Assert.Same(main, manager[null]);
			Assert.Same(main, manager["DEFAULT"]);
			ConnectionInfo second = new ConnectionInfo();
			second.Name = "second";
			second.IsDefault = true;
			second.ConnectionType = typeof(SqlConnection);
			// A second entry marked default is rejected while one already exists.
			Assert.Throws<DbManagerException>(() => manager.CreateConnection(second));
			ArrayList withoutDefault = new ArrayList();
			foreach (ConnectionInfo info in (ArrayList)config.GetValue(null))
			{
				ConnectionInfo copy = info;
				copy.IsDefault = false;
				withoutDefault.Add(copy);
			}
			// Swaps in copies with no default so a fresh manager returns null for null;
			// Configure(true) below reloads the real list for later tests.
			config.SetValue(null, withoutDefault);
			Assert.Null(Fresh()[null]);
			manager.Configure(true);
		}

		[Fact]
		public void SetterRegistersAndEnumerationListsNames()
		{
			DbManager manager = Fresh();
			SqlConnection given = new SqlConnection();
			manager["given"] = given;
			Assert.Same(given, manager["given"]);
			Assert.NotNull(manager["main"]);
			ArrayList names = new ArrayList();
			// Only connections already assigned or requested are listed; "upper" is never
			// requested here, so it is absent.
			foreach (DictionaryEntry entry in manager)
			{
				names.Add(entry.Key);
			}
			Assert.Equal(new object[] { "given", "main" }, names.ToArray());
		}

		[Fact]
		public void EachThreadGetsItsOwnManager()
		{
			DbManager first = null, again = null, other = null;
			Exception wrongGet = null, wrongSet = null;
			Thread thread = new Thread(() =>
			{
				first = DbManager.Get();
				again = DbManager.Get();
			});
			thread.Start();
			thread.Join();
			thread = new Thread(() =>
			{
				other = DbManager.Get();
				// The manager belongs to the first thread, so reading or writing its indexer from
				// another thread raises DbManagerException.
				wrongGet = Record.Exception(() => first["main"]);
				wrongSet = Record.Exception(() => first["main"] = null);
			});
			thread.Start();
			thread.Join();
			Assert.NotNull(first);
			Assert.Same(first, again);
			Assert.NotSame(first, other);
			Assert.IsType<DbManagerException>(wrongGet);
			Assert.IsType<DbManagerException>(wrongSet);
		}

		[Fact]
		public void ConfigureReloadsOnlyWhenForced()
		{
			DbManager manager = Fresh();
			object loaded = config.GetValue(null);
			manager.Configure(false);
			Assert.Same(loaded, config.GetValue(null));
			manager.Configure(true);
			// A forced reload yields a new list object, and connections still resolve afterwards.
			Assert.NotSame(loaded, config.GetValue(null));
			Assert.NotNull(manager["main"]);
		}

		[Fact]
		public void DbOpenOpensForTheBlockAndLeavesTheConnection()
		{
			IDbConnection main = Fresh()["main"];
			// Watching Disposed shows DbOpen only closes the connection at block end, so the same
			// object opens again on the next pass.
			bool disposed = false;
			((Component)main).Disposed += (sender, e) => disposed = true;
			for (int i = 0; i < 2; i++)
			{
				using (new DbOpen(main))
				{
					Assert.Equal(ConnectionState.Open, main.State);
					IDbCommand command = main.CreateCommand();
					command.CommandText = "select 40+2";
					// SQLite returns integer results as 64-bit values, hence 42L.
					Assert.Equal(42L, command.ExecuteScalar());
				}
				Assert.Equal(ConnectionState.Closed, main.State);
			}
			Assert.False(disposed);
			main.Open();
			// A connection already open before the block stays open after it.
			using (new DbOpen(main))
			{
			}
			Assert.Equal(ConnectionState.Open, main.State);
			main.Close();
		}
	}
}
