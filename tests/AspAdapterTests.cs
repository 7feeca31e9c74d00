/*
 * Checks that AspAdapter, once initialised on an application, hooks BeginRequest so that a request
 * thread sees the DbManager built on the test thread, and that Dispose removes the handler.
 */
using System;
using System.Data;
using System.Reflection;
using System.Threading;
using System.Web;
using Xunit;

namespace dradelor.Database.Tests
{
	public class AspAdapterTests
	{
		class Application : HttpApplication
		{
			public EventHandler BeginRequestHandlers
			{
				get
				{
					// HttpApplication keeps the BeginRequest handlers in Events under a non-public
					// static key, so reflection reads that key.
					object key = typeof(HttpApplication).GetField("BeginRequestEvent", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
					return (EventHandler)Events[key];
				}
			}
		}

		[Fact]
		public void BeginRequestBindsTheModulesManagerToTheRequestThread()
		{
			Application application = new Application();
			AspAdapter module = new AspAdapter();
			module.Init(application);
			DbManager built = DbManager.Get();
			DbManager seen = null;
			IDbConnection served = null;
			Thread request = new Thread(() =>
			{
				application.BeginRequestHandlers(application, EventArgs.Empty);
				seen = DbManager.Get();
				served = seen["main"];
			});
			request.Start();
			request.Join();
			Assert.Same(built, seen);
			Assert.NotNull(served);
			module.Dispose();
			Assert.Null(application.BeginRequestHandlers);
		}
	}
}
