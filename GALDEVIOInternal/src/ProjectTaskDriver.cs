/*
 * The task driver for Microsoft Project: converts a Project task into an IBelrovelTask.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using GALDEVIOCommon;
using Microsoft.Office.Interop.MSProject;

namespace GALDEVIOInternal
{
    /// <summary>
    /// Holds one converted task in the properties it inherits from BelrovelTaskBase; Convert fills
    /// them, and HadError, HadWarning and LastMessage report how the last call went.
    /// </summary>
    [Serializable]
    public class ProjectTaskDriver : BelrovelTaskBase
    {
        /// <summary>
        /// Only Microsoft Project Task objects are accepted, so null and every other object give
        /// false.
        /// </summary>
        public override bool CanConvert(object o)
        {
            return o is Task;
        }

        /// <summary>
        /// Reads every field that has a CriteriaFieldType through ProjectUtils, then the values
        /// that have none, and converts the task's outline children the same way.
        /// </summary>
        public override bool Convert(object o, string uniqueQualifier)
        {
            Task task = o as Task;
            // The status is reset first so a reused driver reports only this call's outcome and
            // not an earlier error.
            HadError = false;
            HadWarning = false;
            LastMessage = "";
            if (task == null)
            {
                HadError = true;
                LastMessage = "Not a Microsoft Project task";
                return false;
            }

            try
            {
                // Each public property whose name parses as a CriteriaFieldType gets the value of
                // that Project field, and properties with other names are left for the explicit
                // assignments below.
                foreach (PropertyInfo property in typeof(BelrovelTaskBase).GetProperties())
                {
                    CriteriaFieldType fieldType;
                    // ConstraintType is excluded because its value comes from the name mapping
                    // below, not from ProjectUtils.
                    if (property.PropertyType == typeof(ConstraintType) || !Enum.TryParse(property.Name, out fieldType))
                        continue;

                    double doubleVal;
                    string stringVal;
                    bool boolVal;
                    int intVal;
                    DateTime dateVal;
                    // All five outputs are filled, but only the one matching the property's type
                    // is stored, and properties of any other type are not set.
                    ProjectUtils.GetProjectFieldValue(fieldType, task, out doubleVal, out stringVal, out boolVal, out intVal, out dateVal);

                    if (property.PropertyType == typeof(double))
                        property.SetValue(this, doubleVal, null);
                    else if (property.PropertyType == typeof(string))
                        property.SetValue(this, stringVal, null);
                    else if (property.PropertyType == typeof(bool))
                        property.SetValue(this, boolVal, null);
                    else if (property.PropertyType == typeof(int))
                        property.SetValue(this, intVal, null);
                    else if (property.PropertyType == typeof(DateTime))
                        property.SetValue(this, dateVal, null);
                }

                // The Project constraint numbers differ from ConstraintType's, so the name is mapped:
                // pjMSO becomes MSO.
                ConstraintType constraint;
                // The enum parse is case-sensitive, hence ToUpper after dropping the "pj" prefix,
                // and a name with no ConstraintType match becomes Unknown.
                ConstraintType = Enum.TryParse(((PjConstraintType)ProjectUtils.ParseProjectInt(task.ConstraintType)).ToString().Substring(2).ToUpper(), out constraint)
                    ? constraint : ConstraintType.Unknown;
                UniqueID = task.UniqueID.ToString();
                UniqueQualifier = uniqueQualifier;
                TaskProvider = "Project";
                PercentComplete = ProjectUtils.ParseProjectDouble(task.PercentComplete);
                PercentWorkComplete = ProjectUtils.ParseProjectDouble(task.PercentWorkComplete);
                ExternalTask = ProjectUtils.ParseProjectBool(task.ExternalTask);
                // ProjectUtils has no case for these four.
                Duration = ProjectUtils.ParseProjectDouble(task.Duration);
                Cost = ProjectUtils.ParseProjectDouble(task.Cost);
                Confirmed = ProjectUtils.ParseProjectBool(task.Confirmed);
                OutlineLevel = ProjectUtils.ParseProjectInt(task.OutlineLevel);

                // A new list is built on each call, and the recursion goes as deep as the outline
                // does. A child that fails to convert is left out without marking this task as
                // failed.
                OutlineChildren = new List<IBelrovelTask>();
                foreach (Task child in task.OutlineChildren)
                {
                    ProjectTaskDriver childTask = new ProjectTaskDriver();
                    if (childTask.Convert(child, uniqueQualifier))
                        OutlineChildren.Add(childTask);
                }
            }
            catch (Exception ex)
            {
                // Any exception fails the whole task, and properties already set before it keep
                // their values.
                HadError = true;
                LastMessage = "Error converting task " + task.Name + ": " + ex.Message;
                return false;
            }

            // True even if some outline children were dropped.
            return true;
        }
    }
}
