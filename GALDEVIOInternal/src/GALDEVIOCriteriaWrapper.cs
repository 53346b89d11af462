/*
 * Wraps a loaded criteria plug-in so that its name, author, description, version, id and inputs
 * can be read as properties. Each property calls through to the plug-in on every read. Nothing is
 * cached, so the wrapped object stays the only source of these values.
 */
using System;
using System.Collections.Generic;
using PluginManager;
using System.Windows.Forms;
using GALDEVIOCommon;

namespace GALDEVIOInternal
{
    public class GALDEVIOCriteriaWrapper
    {
        /// <summary>
        /// Set once by the constructor. If the plug-in is null, every property except GALDEVIOCriteria
        /// throws on read.
        /// </summary>
        private ISPACriteria galdevioCriteria;

        public GALDEVIOCriteriaWrapper(ISPACriteria galdevioCriteria)
        {
            this.galdevioCriteria = galdevioCriteria;
        }



        public ISPACriteria GALDEVIOCriteria
        {
            get { return galdevioCriteria; }
        }

        public string CriteriaName
        {
            get { return galdevioCriteria.CriteriaName(); }
        }
        public string Author
        {
            get { return galdevioCriteria.Author(); }
        }

        public string Description
        {
            get { return galdevioCriteria.Description(); }
        }
        
        public string Version
        {
            get { return galdevioCriteria.Version(); }
        }
        
        public string id
        {
            get { return galdevioCriteria.id(); }
        }

        public bool HasInputs
        {
            get { return (galdevioCriteria.HasInputs()); }
        }

        public List<CriteriaInput> GetInputs
        {
            get { return galdevioCriteria.GetInputs(); }
        }
    }
}
