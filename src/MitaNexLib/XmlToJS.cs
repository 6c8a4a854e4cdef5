// Plugin-list to script transform: turns plugin.xml into the uexX objects EWidgetOne appends after uex.js.
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;

namespace MitaNexLib
{
    public static class XmlToJS
    {
        /// <summary>
        /// Reads the plugin list under the install folder and returns one global object per
        /// service, each method calling uexExec with the service name, method name and arguments.
        /// A missing or malformed file throws.
        /// </summary>
        public static string transform(string file)
        {
            string path = Path.Combine(Windows.ApplicationModel.Package.Current.InstalledLocation.Path, file);
            XDocument doc = XDocument.Load(path);
            StringBuilder script = new StringBuilder();
            foreach (XElement plugin in doc.Root.Elements("plugin"))
            {
                string service = (string)plugin.Attribute("name");
                string[] methods = plugin.Elements("method").Select(m => (string)m.Attribute("name")).ToArray();
                script.Append("window." + service + "={");
                for (int i = 0; i < methods.Length; i++)
                {
                    if (i > 0)
                    {
                        script.Append(",");
                    }
                    script.Append(methods[i] + ":function(){uexExec(\"" + service + "\",\"" + methods[i] + "\",arguments);}");
                }
                script.Append("};\n");
            }
            return script.ToString();
        }
    }
}
