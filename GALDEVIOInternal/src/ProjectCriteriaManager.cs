/*
 * The user-definable task fields of Microsoft Project that criteria and tools can read: the Flag,
 * Text, Number and Cost fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using GALDEVIOCommon;

namespace GALDEVIOInternal
{
    public class ProjectCriteriaManager
    {
        private static readonly Dictionary<string, CriteriaInputType> fieldKinds = new Dictionary<string, CriteriaInputType>
        {
            { "Flag", CriteriaInputType.Boolean },
            { "Text", CriteriaInputType.String },
            { "Number", CriteriaInputType.Double },
            { "Cost", CriteriaInputType.CostNumber },
        };

        /// <summary>
        /// The user-definable fields whose values are of the given kind, in field number order.
        /// </summary>
        public List<CriteriaFieldDefinition> GetUserFieldsOfType(CriteriaInputType inputType)
        {
            return fieldKinds.Where(p => p.Value == inputType).SelectMany(p => GetUserFieldsOfFieldType(p.Key)).ToList();
        }

        /// <summary>
        /// The user-definable fields named fieldType plus a number, such as "Text" for Text1 to Text30.
        /// </summary>
        public List<CriteriaFieldDefinition> GetUserFieldsOfFieldType(string fieldType)
        {
            Regex name = new Regex("^" + fieldType + "([0-9]+)$");
            return Enum.GetValues(typeof(CriteriaFieldType)).Cast<CriteriaFieldType>()
                .Where(f => name.IsMatch(f.ToString()))
                .OrderBy(f => int.Parse(name.Match(f.ToString()).Groups[1].Value))
                .Select(f => new CriteriaFieldDefinition(f, fieldKinds[fieldType], CriteriaFieldDesignation.UserDefined))
                .ToList();
        }
    }
}
