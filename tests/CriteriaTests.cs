using System;
using System.Collections.Generic;
using GALDEVIOCommon;
using GALDEVIOCriteria;
using Xunit;

namespace GALDEVIO.Tests
{
    public class CriteriaTests
    {
        class PlainTask : BelrovelTaskBase
        {
            public override bool CanConvert(object o) { return false; }
            public override bool Convert(object o, string uniqueQualifier) { return false; }
        }

        static PlainTask Task(string uid, double days, DateTime actualStart, DateTime actualFinish)
        {
            return new PlainTask { UniqueID = uid, Duration = days * 8 * 60, ActualStart = actualStart, ActualFinish = actualFinish, PercentComplete = 100 };
        }

        [Fact]
        public void FinishBeforeStartScoresAPercentageOfEffortTasks()
        {
            var day = new DateTime(2026, 3, 2);
            var tasks = new List<IBelrovelTask>
            {
                Task("1", 2, day, day.AddDays(-1)),
                Task("2", 2, day, day.AddDays(2)),
                Task("3", 3, day, day.AddDays(3)),
                Task("4", 0.5, day, day.AddDays(1)),
            };
            var criterion = new FinishBeforeStartTasks();
            Assert.True(criterion.PerformCalculation(tasks, new ProjectInformation { DayDuration = 8 }));
            Assert.Equal(1, criterion.GetMatched());
            Assert.Equal(3, criterion.GetTotal());
            Assert.Equal(100f / 3, criterion.GetScore(), 3);
            Assert.Equal(new[] { "1" }, criterion.GetMarkedTasks());
        }
    }
}
