/*
 * A serializable replacement for the generic EmptyValidator<T>, which keeps only the quantity
 * type's simple name. CreateSurrogated is used when writing. CreateEmptyValidator is used after
 * reading: it looks that name up in the UnitsNet assembly and builds the closed validator type by
 * reflection.
 */
#region Using Directives

using System.Reflection;
using System.Runtime.Serialization;

using Pelterix.EmbeddedTestBench.Plugin.Digistant.Model.Validation;
using Pelterix.EmbeddedTestBench.Plugin.Digistant.Resources;

using UnitsNet;

#endregion

namespace Pelterix.EmbeddedTestBench.Plugin.Digistant.Model.MeasurementSettings.Helper
{
    [DataContract(Name = "EmptyValidator")]
    public sealed class EmptyValidatorSurrogated
    {
        private static readonly Assembly unitsNetAssembly = typeof(IQuantity).Assembly;

        private static readonly Type emptyValidatorType = typeof(EmptyValidator<>);

        #region Instance Fields

        [DataMember(IsRequired = true)]
        private readonly string quantityName;

        #endregion

        #region Constructors and Destructors

        private EmptyValidatorSurrogated(string quantityName)
        {
            this.quantityName = quantityName;
        }

        #endregion

        #region Public Methods and Operators

        public static EmptyValidatorSurrogated CreateSurrogated<T>()
            where T :
            IQuantity,
            IComparable<T>,
            IEquatable<T>
        {
            Type convertType = typeof(T);
            // Only UnitsNet types are accepted, because CreateEmptyValidator searches no other
            // assembly when turning the stored name back into a type.
            if (convertType.Assembly != unitsNetAssembly)
            {
                throw new
                    InvalidOperationException(
                        ExceptionMessages.
                            ValidatorTypeNotPartOfUnitsNetAssembly);
            }

            return new EmptyValidatorSurrogated(convertType.Name);
        }

        public object CreateEmptyValidator()
        {
            try
            {
                // The match is case-insensitive on the simple name, so "temperature" resolves to
                // Temperature. If no exported type matches, First throws
                // InvalidOperationException, which the catch below wraps.
                Type quantityType = unitsNetAssembly.ExportedTypes.First(
                    type => string.Equals(type.Name, quantityName, StringComparison.OrdinalIgnoreCase));

                object? emptyValidator = Activator.CreateInstance(emptyValidatorType.MakeGenericType(quantityType));
                return emptyValidator;
            }
            catch (Exception e)
            {
                // Every failure, whether an unknown name or an instantiation error, reaches the
                // serializer as InvalidDataContractException with the original exception kept as
                // the inner exception.
                throw new
                    InvalidDataContractException(
                        ExceptionMessages.
                            SurrogatedFailure,

                        e);
            }
        }

        #endregion
    }
}
