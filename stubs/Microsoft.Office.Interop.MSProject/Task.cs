// Stand-in for the Microsoft Project interop assembly, used where Project cannot run.
// A task: its field values sit in a dictionary keyed by field name; the properties read it with the
// blank-task default (0, "", False, "NA" for dates). Links, IDs and the Start/Finish family are derived.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Microsoft.Office.Interop.MSProject
{
    public class Task
    {
        internal readonly Project Owner;
        internal readonly Dictionary<string, object> F = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        internal Task(Project owner) { Owner = owner; }

        internal static readonly Dictionary<string, PropertyInfo> Fields =
            typeof(Task).GetProperties().Where(p => p.PropertyType != typeof(Tasks)).ToDictionary(p => p.Name, StringComparer.OrdinalIgnoreCase);
        static readonly string[] WholeNumbers = { "ID", "UniqueID", "Priority", "FixedCostAccrual", "PercentComplete", "PercentWorkComplete", "OutlineLevel" };

        /// <summary>S text, I whole number, M minutes, N number, B Yes/No, D date or "NA", C constraint type.</summary>
        internal static char Kind(string field)
        {
            PropertyInfo p = Fields[field];
            if (p.PropertyType == typeof(string)) return 'S';
            if (p.PropertyType == typeof(bool)) return 'B';
            if (p.PropertyType == typeof(double) || p.Name == "CV" || p.Name == "VAC") return 'N';
            if (p.PropertyType == typeof(int)) return WholeNumbers.Contains(p.Name) ? 'I' : 'M';
            return p.Name == "ConstraintType" ? 'C' : 'D';
        }

        object Get(string f) => F.TryGetValue(f, out object v) ? v : Derived(f);
        string S([CallerMemberName] string f = null) => Get(f) as string ?? "";
        int I([CallerMemberName] string f = null) => Get(f) is int i ? i : 0;
        double N([CallerMemberName] string f = null) => Get(f) is double d ? d : 0;
        bool B([CallerMemberName] string f = null) => Get(f) is bool b && b;
        object O([CallerMemberName] string f = null) => Get(f) ?? 0.0;
        object D([CallerMemberName] string f = null) => Get(f) ?? "NA";

        object Derived(string f)
        {
            switch (f)
            {
                case "Project": return Owner.ShortName;
                // When no outline number is stored, the ID stands in for it, which matches Project
                // only while every row up to this one is top-level. For rows 1 (summary, "1"), 2
                // (its child, "1.1") and 3 (top-level, nothing stored), this gives 3 for row 3
                // where Project gives 2.
                case "OutlineNumber": return ID.ToString();
                case "WBS": return OutlineNumber;
                case "OutlineLevel": return OutlineNumber.Split('.').Length;
                case "Summary": return F.ContainsKey("OutlineNumber") && Owner.Rows.Any(t => t != null && t.OutlineNumber.StartsWith(OutlineNumber + "."));
                case "Start": return Owner.Start;
                case "Finish": return Start is DateTime s ? PlanFile.AddWorkdays(s, Duration, Owner.HoursPerDay) : Start;
                case "EarlyStart": case "LateStart": return Start;
                case "EarlyFinish": case "LateFinish": return Finish;
                default: return null;
            }
        }

        /// <summary>A task added or changed at run time starts on its constraint date and lasts Duration working minutes;
        /// as an unlinked task it may finish as late as the project's finish, and its total slack is the working time up to that.</summary>
        internal void Reschedule()
        {
            object start = F.TryGetValue("ConstraintDate", out object cd) && cd is DateTime ? cd : Start;
            object finish = start is DateTime s ? PlanFile.AddWorkdays(s, Duration, Owner.HoursPerDay) : start;
            F["Start"] = F["EarlyStart"] = F["LateStart"] = start;
            F["Finish"] = F["EarlyFinish"] = finish;
            F["LateFinish"] = finish is DateTime ? Owner.Finish : finish;
            F["TotalSlack"] = finish is DateTime f ? PlanFile.WorkMinutes(f, (DateTime)Owner.Finish, Owner.HoursPerDay) : 0;
        }

        /// <summary>
        /// Only this row and its links go. A summary task's subtasks stay in place here, whereas
        /// Project deletes them along with the summary.
        /// </summary>
        public void Delete() => Owner.Remove(this);

        public int ID => Owner.Rows.IndexOf(this) + 1;
        /// <summary>
        /// The link fields are read-only in this stub. In Project, Predecessors and Successors can
        /// be assigned to create or replace links.
        /// </summary>
        public string Predecessors => Owner.LinkText(this, true, t => t.ID.ToString());
        public string Successors => Owner.LinkText(this, false, t => t.ID.ToString());
        public string UniqueIDPredecessors => Owner.LinkText(this, true, t => t.UniqueID.ToString());
        public string UniqueIDSuccessors => Owner.LinkText(this, false, t => t.UniqueID.ToString());
        public string WBSPredecessors => Owner.LinkText(this, true, t => t.WBS);
        public string WBSSuccessors => Owner.LinkText(this, false, t => t.WBS);
        public Tasks OutlineChildren => new Tasks(Owner, Owner.Rows.Where(t => t != null && t.OutlineNumber.StartsWith(OutlineNumber + ".")
            && t.OutlineNumber.IndexOf('.', OutlineNumber.Length + 1) < 0).ToList());
        public int Duration { get => I(); set { F["Duration"] = value; Reschedule(); } }
        public bool Marked { get => B(); set => F["Marked"] = value; }
        public object ConstraintType { get => Get("ConstraintType") ?? 0; set { F["ConstraintType"] = PlanFile.Parse('C', value, 0); Reschedule(); } }
        public object ConstraintDate { get => D(); set { F["ConstraintDate"] = PlanFile.Parse('D', value, 0); Reschedule(); } }
        /// <summary>
        /// Name, Notes, the Text, Number, Flag and date fields and the other plain fields have no
        /// setters here and can only be filled through F. In Project they can be assigned.
        /// </summary>
        public string Name => S(); public string Notes => S(); public string Contact => S(); public string Hyperlink => S();
        public string HyperlinkAddress => S(); public string HyperlinkHREF => S(); public string HyperlinkSubAddress => S();
        public string OutlineNumber => S();
        public string Project => S(); public string ResourceGroup => S(); public string ResourceInitials => S();
        public string ResourceNames => S(); public string Subproject => S(); public string WBS => S();
        public string Text1 => S(); public string Text2 => S(); public string Text3 => S(); public string Text4 => S();
        public string Text5 => S(); public string Text6 => S(); public string Text7 => S(); public string Text8 => S();
        public string Text9 => S(); public string Text10 => S(); public string Text11 => S(); public string Text12 => S();
        public string Text13 => S(); public string Text14 => S(); public string Text15 => S(); public string Text16 => S();
        public string Text17 => S(); public string Text18 => S(); public string Text19 => S(); public string Text20 => S();
        public string Text21 => S(); public string Text22 => S(); public string Text23 => S(); public string Text24 => S();
        public string Text25 => S(); public string Text26 => S(); public string Text27 => S(); public string Text28 => S();
        public string Text29 => S(); public string Text30 => S();
        public string OutlineCode1 => S(); public string OutlineCode2 => S(); public string OutlineCode3 => S();
        public string OutlineCode4 => S(); public string OutlineCode5 => S(); public string OutlineCode6 => S();
        public string OutlineCode7 => S(); public string OutlineCode8 => S(); public string OutlineCode9 => S();
        public string OutlineCode10 => S();
        public int UniqueID => I(); public int Priority => I(); public int FixedCostAccrual => I(); public int PercentComplete => I();
        public int PercentWorkComplete => I();
        public int ActualDuration => I(); public int BaselineDuration => I(); public int DurationVariance => I();
        public int RemainingDuration => I(); public int FinishSlack => I(); public int FinishVariance => I();
        public int FreeSlack => I(); public int LevelingDelay => I(); public int StartSlack => I();
        public int StartVariance => I(); public int TotalSlack => I();
        public int Duration1 => I(); public int Duration2 => I(); public int Duration3 => I(); public int Duration4 => I();
        public int Duration5 => I(); public int Duration6 => I(); public int Duration7 => I(); public int Duration8 => I();
        public int Duration9 => I(); public int Duration10 => I();
        public double ACWP => N(); public double BCWP => N(); public double BCWS => N(); public double SV => N();
        public double ActualCost => N(); public double ActualOvertimeCost => N(); public double BaselineCost => N();
        public double CostVariance => N(); public double FixedCost => N(); public double OvertimeCost => N();
        public double Cost => N(); public bool Confirmed => B(); public int OutlineLevel => I();
        public double RemainingCost => N(); public double RemainingOvertimeCost => N();
        public double Work => N(); public double ActualWork => N(); public double ActualOvertimeWork => N();
        public double BaselineWork => N(); public double OvertimeWork => N(); public double RegularWork => N();
        public double RemainingWork => N(); public double RemainingOvertimeWork => N(); public double WorkVariance => N();
        public double Cost1 => N(); public double Cost2 => N(); public double Cost3 => N(); public double Cost4 => N();
        public double Cost5 => N(); public double Cost6 => N(); public double Cost7 => N(); public double Cost8 => N();
        public double Cost9 => N(); public double Cost10 => N();
        public double Number1 => N(); public double Number2 => N(); public double Number3 => N(); public double Number4 => N();
        public double Number5 => N(); public double Number6 => N(); public double Number7 => N(); public double Number8 => N();
        public double Number9 => N(); public double Number10 => N(); public double Number11 => N();
        public double Number12 => N(); public double Number13 => N(); public double Number14 => N();
        public double Number15 => N(); public double Number16 => N(); public double Number17 => N();
        public double Number18 => N(); public double Number19 => N(); public double Number20 => N();
        public object CV => O(); public object VAC => O();
        public bool BaselineDurationEstimated => B(); public bool Critical => B(); public bool EffortDriven => B();
        public bool Estimated => B(); public bool ExternalTask => B(); public bool GroupBySummary => B();
        public bool IgnoreResourceCalendar => B(); public bool LevelIndividualAssignments => B();
        public bool LevelingCanSplit => B(); public bool LinkedFields => B(); public bool Milestone => B();
        public bool Overallocated => B(); public bool Recurring => B(); public bool ResponsePending => B();
        public bool Rollup => B(); public bool SubProjectReadOnly => B(); public bool Summary => B();
        public bool TeamStatusPending => B(); public bool UpdateNeeded => B();
        public bool Duration1Estimated => B(); public bool Duration2Estimated => B(); public bool Duration3Estimated => B();
        public bool Duration4Estimated => B(); public bool Duration5Estimated => B(); public bool Duration6Estimated => B();
        public bool Duration7Estimated => B(); public bool Duration8Estimated => B(); public bool Duration9Estimated => B();
        public bool Duration10Estimated => B();
        public bool Flag1 => B(); public bool Flag2 => B(); public bool Flag3 => B(); public bool Flag4 => B();
        public bool Flag5 => B(); public bool Flag6 => B(); public bool Flag7 => B(); public bool Flag8 => B();
        public bool Flag9 => B(); public bool Flag10 => B(); public bool Flag11 => B(); public bool Flag12 => B();
        public bool Flag13 => B(); public bool Flag14 => B(); public bool Flag15 => B(); public bool Flag16 => B();
        public bool Flag17 => B(); public bool Flag18 => B(); public bool Flag19 => B(); public bool Flag20 => B();
        public object ActualFinish => D(); public object ActualStart => D(); public object BaselineFinish => D();
        public object BaselineStart => D(); public object Created => D(); public object Deadline => D();
        public object EarlyFinish => D(); public object EarlyStart => D(); public object Finish => D();
        public object LateFinish => D(); public object LateStart => D(); public object PreleveledFinish => D();
        public object PreleveledStart => D(); public object Resume => D(); public object Start => D(); public object Stop => D();
        public object Date1 => D(); public object Date2 => D(); public object Date3 => D(); public object Date4 => D();
        public object Date5 => D(); public object Date6 => D(); public object Date7 => D(); public object Date8 => D();
        public object Date9 => D(); public object Date10 => D();
        public object Start1 => D(); public object Start2 => D(); public object Start3 => D(); public object Start4 => D();
        public object Start5 => D(); public object Start6 => D(); public object Start7 => D(); public object Start8 => D();
        public object Start9 => D(); public object Start10 => D();
        public object Finish1 => D(); public object Finish2 => D(); public object Finish3 => D(); public object Finish4 => D();
        public object Finish5 => D(); public object Finish6 => D(); public object Finish7 => D(); public object Finish8 => D();
        public object Finish9 => D(); public object Finish10 => D();
    }
}
