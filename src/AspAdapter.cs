/*
 * Plugs one DbManager into the ASP.NET pipeline: Init loads the configuration once, and each
 * BeginRequest rebinds that manager to the thread serving the request.
 */
using System;
using System.Web;

namespace dradelor.Database
{
	public class AspAdapter : IHttpModule
	{
		protected HttpApplication application;
		protected DbManager manager;

		public void Init (HttpApplication context)
		{
			application = context;
			manager = new DbManager();
			manager.Init();
			manager.Configure(false);
			application.BeginRequest += new EventHandler(OnBeginRequest);
		}

		protected void OnBeginRequest(object sender, EventArgs e) 
		{
			manager.Init();
		}

		#region IHttpModule Members

		public void Dispose()
		{
			application.BeginRequest-=new EventHandler(OnBeginRequest);
		}

		#endregion
	}

}
