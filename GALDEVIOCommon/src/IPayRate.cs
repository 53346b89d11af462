using System;

namespace GALDEVIOCommon
{
    /// <summary>
    /// Pay rate contract; call CanConvert before Convert to know whether an object is supported.
    /// </summary>
    public interface IPayRate
    {
        /// <summary>
        /// Returns true if the payrate object can convert the parameter object to an IPayrate
        /// </summary>
        /// <param name="o">Object in which to convert</param>
        /// <returns>true if the object can be converted into an IPayRate</returns>
        bool CanConvert(Object o);
        /// <summary>
        /// Converts the parameter object into an IPayRate
        /// </summary>
        /// <param name="o"></param>
        /// <returns></returns>
        IPayRate Convert(Object o);

        /// <summary>
        /// Rate values; units are set by the implementing type.
        /// </summary>
        double StandardRate { get; }

        double OvertimeRate { get; }

        /// <summary>
        /// Date from which these rates apply.
        /// </summary>
        DateTime EffectiveDate { get; }

        double CostPerUse { get; }

    }


}
