using System;
using System.Globalization;

namespace DorriNo.Common.Types
{
    /// <summary>
    /// A quantity held in its base unit (metres, amps, volts). A unit's enum value is its power of
    /// ten: Milli = -3, Kilo = 3, Base = 0.
    /// </summary>
    public abstract class Scalar<TSelf, TUnit> where TSelf : Scalar<TSelf, TUnit> where TUnit : struct, Enum
    {
        protected Scalar(double value)
        {
            Value = value;
        }

        /// <summary>
        /// The value in the base unit.
        /// </summary>
        public double Value { get; }

        /// <summary>
        /// The value in the given unit: 0.025 metres In(Milli) gives 25.
        /// </summary>
        public double In(TUnit unit)
        {
            var exponent = Convert.ToInt32(unit);
            return exponent < 0 ? Value * Math.Pow(10, -exponent) : Value / Math.Pow(10, exponent);
        }

        /// <summary>
        /// A value given in the unit: 25 Milli gives 0.025 in the base unit.
        /// </summary>
        public static TSelf From(double value, TUnit unit)
        {
            var exponent = Convert.ToInt32(unit);
            var baseValue = exponent < 0 ? value / Math.Pow(10, -exponent) : value * Math.Pow(10, exponent);
            return (TSelf)Activator.CreateInstance(typeof(TSelf), baseValue);
        }

        /// <summary>
        /// Parses a number written with a '.' decimal point, in the given unit.
        /// </summary>
        public static TSelf FromString(string text, TUnit unit)
        {
            return From(double.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture), unit);
        }

        public override string ToString() => Value.ToString(CultureInfo.InvariantCulture);
    }

    public class Distance : Scalar<Distance, Distance.EUnit>
    {
        public enum EUnit
        {
            Base = 0,
            Milli = -3
        }

        public Distance(double value) : base(value) { }
    }

    public class Current : Scalar<Current, Current.EUnit>
    {
        public enum EUnit
        {
            Base = 0,
            Milli = -3
        }

        public Current(double value) : base(value) { }
    }

    public class Potential : Scalar<Potential, Potential.EUnit>
    {
        public enum EUnit
        {
            Base = 0,
            Kilo = 3
        }

        public Potential(double value) : base(value) { }
    }

    public static class ScalarExtensions
    {
        /// <summary>
        /// A plain number in the given unit as a typed quantity; null stays null.
        /// </summary>
        public static Distance As(this double? value, Distance.EUnit unit) => value.HasValue ? Distance.From(value.Value, unit) : null;

        public static Current As(this double? value, Current.EUnit unit) => value.HasValue ? Current.From(value.Value, unit) : null;

        public static Potential As(this double? value, Potential.EUnit unit) => value.HasValue ? Potential.From(value.Value, unit) : null;
    }
}
