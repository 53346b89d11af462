/*
 * Loads the criteria plug-ins once and looks them up by id. Instance returns one shared manager,
 * created under a lock. The first call to GetCriteriaList or GetCriteriaById loads every plug-in
 * through PluginLoader and indexes each by its id(). Later calls reuse the cached list and lookup.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using PluginManager;


using GALDEVIOCommon;

namespace GALDEVIOInternal.Objects
{
    public sealed class CriteriaPluginManager
    {
        private static CriteriaPluginManager instance = null;

        private static readonly object lockObject = new object();  
        
        List<ISPACriteria> criteriaList;

        Dictionary<string, ISPACriteria> criteriaLookup;

        CriteriaPluginManager()
        {
        }

        public static CriteriaPluginManager Instance
        {
            get
            {
                lock (lockObject)
                {
                    if (instance == null)
                    {
                        instance = new CriteriaPluginManager();
                    }
                    return instance;
                }
            }
        }

        public List<ISPACriteria> GetCriteriaList()
        {
            if (criteriaList == null)
            {
                // Time to load all the plugins.

                criteriaList = new List<ISPACriteria>();
                criteriaLookup = new Dictionary<string, ISPACriteria>();

                PluginLoader loader = new PluginLoader();

                criteriaList = loader.GetPluginList<ISPACriteria>(typeof(ISPACriteria));

                foreach (ISPACriteria criteriaItem in criteriaList)
                {

                    // A second plug-in reporting an id already present makes Add throw
                    // ArgumentException.
                    criteriaLookup.Add(criteriaItem.id(), criteriaItem);
                }



            }
            return criteriaList;
        }

        public ISPACriteria GetCriteriaById(string id)
        {

            if (criteriaList == null)
            {
                GetCriteriaList();
            }
            if (criteriaLookup.ContainsKey(id))
            {
                return criteriaLookup[id];
            }
            else
            {
                // An unknown id returns null rather than throwing; ScoringEngine turns that into
                // an ErrorText on the score.
                return null;
            }

        }

    }
}
