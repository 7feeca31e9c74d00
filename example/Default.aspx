<%@ Page Language="C#" ContentType="text/plain" %>
<%@ Import Namespace="System.Data" %>
<%@ Import Namespace="dradelor.Database" %>
<%
	string name = Request.QueryString["name"];
	IDbConnection conn = DbManager.Get()[name];
	if (conn == null)
	{
		Response.Write("no connection named " + name + "\n");
	}
	else
	{
		using (new DbOpen(conn))
		{
			IDbCommand command = conn.CreateCommand();
			command.CommandText = "select sqlite_version()";
			Response.Write(conn.GetType().Name + " " + command.ExecuteScalar() + "\n");
		}
	}
	foreach (DictionaryEntry entry in DbManager.Get())
	{
		Response.Write(entry.Key + ": " + ((IDbConnection)entry.Value).State + "\n");
	}
%>
