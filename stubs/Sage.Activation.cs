// Stand-in for the shell's Sage.Activation library: creates the classes that XML elements name.
// There is no COM here, so a COM ProgID creates the loaded class whose [ProgId] attribute matches.
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Xml;

namespace Sage.Activation
{
    public static class TypeFactory
    {
        /// <summary>
        /// Creates the class that the element's Assembly and Type attributes name, or else its ProgID.
        /// </summary>
        public static object CreateObject(XmlNode node)
        {
            XmlElement element = (XmlElement)node;
            if (element.HasAttribute("Assembly") && element.HasAttribute("Type"))
                return CreateDotNetComponent(element.GetAttribute("Assembly"), element.GetAttribute("Type"));
            if (element.HasAttribute("ProgID"))
                return CreateCOMComponent(element.GetAttribute("ProgID"));
            throw new ArgumentException(string.Format("The element '{0}' names no Assembly and Type, nor a ProgID.", element.Name), "node");
        }

        public static object CreateDotNetComponent(string assembly, string type)
        {
            return Activator.CreateInstance(Assembly.Load(assembly).GetType(type, true));
        }

        public static object CreateCOMComponent(string progId)
        {
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (assembly.IsDynamic)
                    continue;
                foreach (Type type in assembly.GetTypes())
                {
                    ProgIdAttribute attribute = (ProgIdAttribute)Attribute.GetCustomAttribute(type, typeof(ProgIdAttribute));
                    if (attribute != null && attribute.Value == progId)
                        return Activator.CreateInstance(type);
                }
            }
            throw new TypeLoadException(string.Format("No class is registered with the ProgID '{0}'.", progId));
        }
    }
}
