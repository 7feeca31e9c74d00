/*
 * Turns the configuration section into the ArrayList that DbManager reads, one ConnectionInfo per
 * connection element in document order, skipping other child nodes.
 */
using System;
using System.Configuration;
using System.Xml;
using System.Collections;

namespace dradelor.Database
{
	public class Configurator: IConfigurationSectionHandler
	{
		#region IConfigurationSectionHandler Members

		public object Create(object parent, object configContext, XmlNode section)
		{
			ArrayList conns = new ArrayList();
			ConnectionInfo cInfo;

			foreach (XmlNode conn in section)
			{
				if (conn.NodeType==XmlNodeType.Element && conn.Name=="connection")
				{
					cInfo.Name=((XmlElement)conn).GetAttribute("name");
					cInfo.ConnectionString = ((XmlElement)conn).GetAttribute("connectionString");
					// Only the exact lowercase text true marks a default, so True or 1 leave
					// IsDefault false.
					if (((XmlElement)conn).GetAttribute("default")=="true")
					{
						cInfo.IsDefault=true;
					}
					else
					{
						cInfo.IsDefault=false;
					}

					string typeName = ((XmlElement)conn).GetAttribute("connectionType");
					
					// GetAttribute returns an empty string when connectionType is absent, which
					// selects the SqlConnection fallback.
					if (typeName!="")
					{
						cInfo.ConnectionType = Type.GetType(typeName);
					}
					else
					{
						cInfo.ConnectionType=typeof (System.Data.SqlClient.SqlConnection);
					}

					conns.Add(cInfo);
				}
			}
			return conns;
		}

		#endregion
	}
}
