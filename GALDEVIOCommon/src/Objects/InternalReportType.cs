/*
 * Names the three internal report kinds, each with display text in an EnumDescription attribute.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using GALDEVIOCommon;

namespace GALDEVIOCommon.Objects
{
    /// <summary>
    /// Unassigned values follow declaration order: SimpleList 0, Matrix 1, Comparison 2.
    /// </summary>
    public enum InternalReportType
    {
        [EnumDescription("Simple List")]
        SimpleList,
        [EnumDescription("Matrix")]
        Matrix,
        [EnumDescription("Comparison")]
        Comparison
    };    
}
