/*
 * Keeps a lazily loaded list of output renderer plugins found by PluginLoader and looks renderers
 * up by Id; TargetOutputItem records which renderer and settings a named target uses.
 */
using PluginManager;
using GALDEVIOCommon;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace GALDEVIOInternal.Objects
{
    /// <summary>
    /// Used to keep track of the reports that are loaded into a template/project.
    /// </summary>
    [Serializable]
    public class TargetOutputItem
    {
        public string TargetName { get; set; }
        public string RendererId { get; set; }
        public string TargetNameId{ get; set; }

        public GALDEVIOCommon.SerializableDictionary<string, string> RendererSettings { get; set; }

    }

    /// <summary>
    /// Instance is created once under lockObject, and the renderer list is loaded on the first call
    /// to either lookup method and kept for the life of that object.
    /// </summary>
    public sealed class OutputRendererPluginManager
    {
        private static OutputRendererPluginManager instance = null;
        private static readonly object lockObject = new object();
        private List<IOutputRenderer> outputRendererList;

        /// <summary>
        /// The constructor is public, so an object made here has its own list and loads the plugins
        /// again on first use.
        /// </summary>
        public OutputRendererPluginManager()
        {
        }

        public static OutputRendererPluginManager Instance
        {
            get
            {
                lock (lockObject)
                {
                    if (instance == null)
                        instance = new OutputRendererPluginManager();

                    return instance;
                }
            }
        }

        public List<IOutputRenderer> GetOutputRendererList()
        {
            if (outputRendererList == null)
            {
                outputRendererList = new List<IOutputRenderer>();
                PluginLoader loader = new PluginLoader();
                outputRendererList = loader.GetPluginList<IOutputRenderer>(typeof(IOutputRenderer));
            }

            return outputRendererList;
        }

        public IOutputRenderer GetOutputRenderer(string id)
        {
            if (outputRendererList == null)
                GetOutputRendererList();

            // The dictionary is rebuilt on every call; two plugins with the same Id make
            // ToDictionary throw, and a null id makes ContainsKey throw.
            var rendererDictionary = outputRendererList.ToDictionary(p => p.Id, p => p);

            if (rendererDictionary.ContainsKey(id))
                return rendererDictionary[id];

            return null;

        }


    }
}
