/*
 * Turns an AbsoluteValuesValidator<T> into three strings that a data contract can hold, and turns
 * them back into a validator of the right closed type. CreateSurrogated records the UnitsNet type
 * name and both borders as invariant text. CreateAbsoluteValuesValidator looks that name up among
 * UnitsNet's exported types, parses both borders with the same culture and builds the generic
 * validator through reflection.
 */
#region Using Directives

using System.Globalization;
using System.Reflection;
using System.Runtime.Serialization;

using Pelterix.EmbeddedTestBench.Plugin.Digistant.Model.Validation;
using Pelterix.EmbeddedTestBench.Plugin.Digistant.Resources;

using UnitsNet;

#endregion

namespace Pelterix.EmbeddedTestBench.Plugin.Digistant.Serialization
{
    /// <summary>
    /// Stands in for the generic AbsoluteValuesValidator&lt;T&gt; in saved data: the quantity name
    /// and both borders as invariant text with their unit.
    /// </summary>
    [DataContract(Name = "AbsoluteValuesValidator")]
    public sealed class AbsoluteValuesValidatorSurrogated
    {
        /// <summary>
        /// Both directions are tied to this assembly, so a name written by CreateSurrogated can be
        /// found again when reading.
        /// </summary>
        private static readonly Assembly unitsNetAssembly = typeof(IQuantity).Assembly;

        private static readonly Type absoluteValuesValidatorType = typeof(AbsoluteValuesValidator<>);

        #region Instance Fields

        /// <summary>
        /// IsRequired makes deserialization fail when any of the three members is absent.
        /// </summary>
        [DataMember(IsRequired = true)]
        private readonly string quantityName;

        [DataMember(IsRequired = true)]
        private readonly string lowerBorder;

        [DataMember(IsRequired = true)]
        private readonly string upperBorder;

        #endregion

        #region Constructors and Destructors

        private AbsoluteValuesValidatorSurrogated(string quantityName, string lowerBorder, string upperBorder)
        {
            this.quantityName = quantityName;
            this.lowerBorder = lowerBorder;
            this.upperBorder = upperBorder;
        }

        #endregion

        #region Public Methods and Operators

        public static AbsoluteValuesValidatorSurrogated CreateSurrogated<T>(AbsoluteValuesValidator<T> absoluteValuesValidator)
            where T : IQuantity, IComparable<T>, IEquatable<T>
        {
            if (absoluteValuesValidator == null)
            {
                throw new ArgumentNullException(nameof(absoluteValuesValidator));
            }

            Type convertType = typeof(T);
            // Quantity types from other assemblies are refused because the reader only searches
            // UnitsNet.
            if (convertType.Assembly != unitsNetAssembly)
            {
                throw new InvalidOperationException(ExceptionMessages.ValidatorTypeNotPartOfUnitsNetAssembly);
            }

            // Only the simple type name is stored, without its namespace.
            return new AbsoluteValuesValidatorSurrogated(
                convertType.Name,
                absoluteValuesValidator.LowerBorder.ToString(null, CultureInfo.InvariantCulture),
                absoluteValuesValidator.UpperBorder.ToString(null, CultureInfo.InvariantCulture));
        }

        public object CreateAbsoluteValuesValidator()
        {
            try
            {
                // Names match case-insensitively; when nothing matches, First throws and the catch
                // turns this into the data contract error.
                Type quantityType = unitsNetAssembly.ExportedTypes.First(
                    type => string.Equals(type.Name, quantityName, StringComparison.OrdinalIgnoreCase));

                IQuantity lower = Quantity.Parse(CultureInfo.InvariantCulture, quantityType, lowerBorder);
                IQuantity upper = Quantity.Parse(CultureInfo.InvariantCulture, quantityType, upperBorder);

                // This needs a constructor on the closed validator type that takes the two parsed
                // quantities; the result is typed as object because T is only known at run time.
                object? absoluteValuesValidator = Activator.CreateInstance(absoluteValuesValidatorType.MakeGenericType(quantityType), lower, upper);
                return absoluteValuesValidator!;
            }
            catch (Exception e)
            {
                // Every failure, whether from lookup, parsing or construction, surfaces as
                // InvalidDataContractException with the cause kept as the inner exception.
                throw new InvalidDataContractException(ExceptionMessages.SurrogatedFailure, e);
            }
        }

        #endregion
    }
}
