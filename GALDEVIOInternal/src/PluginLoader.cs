/*
 * Finds the plug-ins in the folder the program runs from: every public, non-abstract class with a
 * parameterless constructor that implements the requested interface.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace PluginManager
{
    public class PluginLoader
    {
        /// <summary>
        /// Creates one instance of each plug-in class for pluginType found in the application
        /// folder's assemblies. Assemblies and types that cannot be loaded here are skipped, so the
        /// list may be empty but is never null.
        /// </summary>
        public List<T> GetPluginList<T>(Type pluginType)
        {
            List<T> plugins = new List<T>();
            string folder = GALDEVIOInternal.Win32Helper.GetGALDEVIOLocation();
            foreach (string file in Directory.GetFiles(folder, "*.dll").Concat(Directory.GetFiles(folder, "*.exe")))
            {
                Type[] types;
                try
                {
                    types = Assembly.LoadFrom(file).GetTypes();
                }
                catch (ReflectionTypeLoadException ex)
                {
                    types = ex.Types.Where(t => t != null).ToArray();
                }
                catch (Exception)
                {
                    continue;
                }

                foreach (Type type in types)
                {
                    try
                    {
                        if (type.IsPublic && type.IsClass && !type.IsAbstract && pluginType.IsAssignableFrom(type) &&
                            type.GetConstructor(Type.EmptyTypes) != null)
                        {
                            plugins.Add((T)Activator.CreateInstance(type));
                        }
                    }
                    catch (Exception)
                    {
                        // A type whose members cannot be resolved here is not a usable plug-in.
                    }
                }
            }

            return plugins;
        }
    }
}
