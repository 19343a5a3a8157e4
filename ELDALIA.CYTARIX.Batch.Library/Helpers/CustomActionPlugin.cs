using ELDALIA.CYTARIX.Batch.Data.Models.SqliteSchema;
using ELDALIA.CYTARIX.Batch.Interfaces;
using ELDALIA.CYTARIX.Batch.Library.Extensions;
using System;
using System.Linq;
using System.Reflection;

namespace ELDALIA.CYTARIX.Batch.Library.Helpers
{
    /// <summary>
    /// This class handles the dynamic binding of custom action dll to the caller
    /// </summary>
    public static class CustomActionPlugin
    {
        /// <summary>
        /// Gets the import plugin.
        /// </summary>
        /// <param name="nodeDef">The node definition.</param>
        /// <returns>a dynamic class that implement ICustomActionImport</returns>
        public static ICustomActionImport GetImportPlugin(CytarixXmlSchemaDefinition nodeDef)
        {
             // A custom action matches only when its ActionName equals the node's XPath exactly
             // and its ActionType is "Import"; the first match wins if several rows qualify.
             var customAction =
                new CustomActions().GetList()
                                   .Where(x => x.ActionName == nodeDef.XPath && x.ActionType == "Import")
                                   .FirstOrDefault();

            if (customAction != null)
            {
                Logger.Debug("GetImportPlugin;Custom Action:" + customAction.ActionName + ";Node:" + nodeDef.XPath);
                // Only the plugin file just loaded is scanned: other loaded assemblies may hold
                // types that cannot be loaded here (WPF types under Mono), which would throw.
                var plugin = Assembly.LoadFile(AppContext.BaseDirectory + "\\CustomActions\\" + customAction.DLLFileName);

                var interfaceType = typeof(ICustomActionImport);
                // Any class in the plugin that implements the interface qualifies; GetTypes throws
                // if some of its types cannot be loaded.
                var types = plugin.GetTypes()
                        .Where(p => interfaceType.IsAssignableFrom(p) && p.IsClass).ToArray();
                foreach (var t in types)
                {
                    // The class is chosen by full type name, which is the XPath with every "~"
                    // removed, so an XPath of "~My.Ns.Importer" selects the type My.Ns.Importer.
                    if (t.FullName == (nodeDef.XPath.Replace("~", "")))
                    {
                        Logger.Debug("GetImportPlugin;Node:" + nodeDef.XPath + ";Type:" + t.FullName);
                        // The type needs a public parameterless constructor for CreateInstance to
                        // succeed.
                        return (ICustomActionImport)Activator.CreateInstance(t);
                    }
                }
            }

            // Null is returned both when no custom action row exists and when the DLL holds no
            // matching type.
            Logger.Debug("GetImportPlugin;Node:" + nodeDef.XPath + ";No custom action");
            return null;
        }

        /// <summary>
        /// Gets the export plugin.
        /// </summary>
        /// <param name="schemaDefinition">The CytarixXmlSchemaDefinition.</param>
        /// <returns>a dynamic class thar implements interface ICustomActionExport</returns>
        public static ICustomActionExport GetExportPlugin(CytarixXmlSchemaDefinition schemaDefinition)
        {
            // Unlike the import lookup, a null definition fails fast here instead of throwing a
            // NullReferenceException on the XPath.
            if (schemaDefinition == null)
            {
                throw new ArgumentNullException(nameof(schemaDefinition));
            }

            Logger.Debug("GetExportPlugin;Just started;Node:" + schemaDefinition.XPath);

            var customAction =
                new CustomActions().GetList()
                                   .Where(x => x.ActionName == schemaDefinition.XPath && x.ActionType == "Export")
                                   .FirstOrDefault();

            if (customAction != null)
            {
                Logger.Debug("GetExportPlugin;Custom Action:" + customAction.ActionName + ";Node:" + schemaDefinition.XPath);
                var plugin = Assembly.LoadFile(AppContext.BaseDirectory + "\\CustomActions\\" + customAction.DLLFileName);

                var interfaceType = typeof(ICustomActionExport);
                var types = plugin.GetTypes()
                                     .Where(p => interfaceType.IsAssignableFrom(p) && p.IsClass).ToArray();
                foreach (var t in types)
                {
                    // Same naming rule as import: XPath without "~" must equal the type's full
                    // name.
                    if (t.FullName == (schemaDefinition.XPath.Replace("~", "")))
                    {
                        Logger.Debug("GetExportPlugin;Node:" + schemaDefinition.XPath + ";Type:" + t.FullName);
                        return (ICustomActionExport)Activator.CreateInstance(t);
                    }
                }
            }

            Logger.Debug("GetExportPlugin;Node:" + schemaDefinition.XPath + ";No custom action");
            return null;
        }
    }
}
