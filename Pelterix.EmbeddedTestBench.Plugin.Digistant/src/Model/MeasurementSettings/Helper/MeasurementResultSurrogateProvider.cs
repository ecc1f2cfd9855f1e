#region Using Directives

#region

using System.Runtime.Serialization;

using Pelterix.EmbeddedTestBench.Core.Interfaces;
using Pelterix.EmbeddedTestBench.Plugin.Digistant.Model.EnquiryCommands;
using Pelterix.EmbeddedTestBench.Plugin.Digistant.Model.Validation;
using Pelterix.EmbeddedTestBench.Plugin.Digistant.Serialization;

using UnitsNet;

#endregion

#endregion

namespace Pelterix.EmbeddedTestBench.Plugin.Digistant.Model.MeasurementSettings.Helper
{
    /// <summary>
    /// In .Net core the DataContractSerializer does not support generics.
    /// This class is a workaround for this problem.
    /// It intercepts (de)serialization of generic with the specified names and replaces them with another type.
    /// It restores the values after Deserialization from these replaced
    /// types back to the original one.
    /// The replacing classes are surrogate types.
    /// </summary>
    internal sealed class MeasurementResultSurrogateProvider : ICustomSerializationSurrogateProvider
    {
        /// <summary>
        /// Generic type names end in a backtick and arity, such as "MeasurementResultResponse`1",
        /// so the checks below match by prefix rather than equality.
        /// </summary>
        private const string MeasurementResultResponseTypeName = "MeasurementResultResponse";

        private const string EmptyValidatorTypeName = "EmptyValidator";

        private const string AbsoluteValuesValidatorTypeName = "AbsoluteValuesValidator";

        #region Public Methods and Operators

        /// <summary>
        /// Ordinal prefix match: any type whose name starts with this text is treated as a
        /// measurement result, even an unrelated one.
        /// </summary>
        private static bool NeedsSerializationSurrogateAsMeasurementResultResponse(Type typeToSerialize)
        {
            return typeToSerialize.Name.StartsWith(MeasurementResultResponseTypeName, StringComparison.Ordinal);
        }

        private static bool NeedsSerializationSurrogateAsEmptyValidator(Type typeToSerialize)
        {
            return typeToSerialize.Name.StartsWith(EmptyValidatorTypeName, StringComparison.Ordinal);
        }

        private static bool NeedsSerializationSurrogateAsAbsoluteValuesValidator(Type typeToSerialize)
        {
            return typeToSerialize.Name.StartsWith(AbsoluteValuesValidatorTypeName, StringComparison.Ordinal);

        }

        /// <summary>
        /// Matches any IQuantity, including UnitsNet quantities that GetObjectToSerialize does not
        /// handle; those throw NotSupportedException there.
        /// </summary>
        private static bool NeedsSerializationSurrogateAsQuantity(Type typeToSerialize)
        {
            return typeof(IQuantity).IsAssignableFrom(typeToSerialize);
        }

        /// <summary>
        /// This method converts objects of type <see cref="MeasurementResultResponse{TQuantity}" /> back to their
        /// original and generic form.
        /// It also converts objects of type <see cref="EmptyValidator{TQuantity}" /> back to their original and generic form.
        /// </summary>
        /// <param name="obj">
        /// Object of type <see cref="MeasurementResultResponse{TQuantity}" />
        /// or <see cref="EmptyValidator{TQuantity}" />.
        /// </param>
        /// <param name="targetType">The <see cref="Type"/> of the <paramref name="obj"/> parameter that is contained after deserialization.</param>
        /// <returns>
        /// If <paramref name="obj" /> is of type <see cref="MeasurementResultSurrogated" />
        /// the returned Object will be of type <see cref="MeasurementResultResponse{TQuantity}" />.
        /// If <paramref name="obj" /> is of type <see cref="EmptyValidatorSurrogated" />
        /// the returned Object will be of type <see cref="EmptyValidator{TQuantity}" />.
        /// </returns>
        public object GetDeserializedObject(object obj, Type targetType)
        {
            // Surrogates are converted back to their generic originals; targetType is not
            // consulted.
            if (obj is MeasurementResultSurrogated measurementResultSurrogated)
            {
                return measurementResultSurrogated.CreateMeasurementResultResponse();
            }

            if (obj is QuantitySurrogated quantitySurrogated)
            {
                return quantitySurrogated.CreateQuantity();
            }

            if (obj is EmptyValidatorSurrogated emptyValidatorSurrogated)
            {
                return emptyValidatorSurrogated.CreateEmptyValidator();
            }

            if (obj is AbsoluteValuesValidatorSurrogated absoluteValuesValidatorSurrogated)
            {
                return absoluteValuesValidatorSurrogated.CreateAbsoluteValuesValidator();
            }

            // Objects that are not surrogates pass through unchanged.
            return obj;
        }

        /// <summary>
        /// This method converts objects of type <see cref="MeasurementResultResponse{TQuantity}" /> to a surrogate form.
        /// It also converts objects of type <see cref="EmptyValidator{TQuantity}" /> to a surrogate form.
        /// </summary>
        /// <param name="obj">
        /// Object of type <see cref="MeasurementResultResponse{TQuantity}" />
        /// or <see cref="EmptyValidator{TQuantity}" />.
        /// </param>
        /// <param name="targetType">The <see cref="Type"/> to which the returned surrogate instance is (to be) converted.</param>
        /// <returns>
        /// If <paramref name="obj" /> is of type <see cref="MeasurementResultResponse{TQuantity}" /> the returned Object will
        /// be of type
        /// <see cref="MeasurementResultSurrogated" />.
        /// If <paramref name="obj" /> is of type <see cref="EmptyValidator{TQuantity}" /> the returned Object will be of type
        /// <see cref="EmptyValidatorSurrogated" />.
        /// </returns>
        public object GetObjectToSerialize(object obj, Type targetType)
        {
            // The runtime type decides, not targetType, so a value declared as an interface is
            // still surrogated.
            Type typeToSerialize = obj.GetType();
            if (NeedsSerializationSurrogate(typeToSerialize))
            {
                // Only the four quantities ElectricCurrent, ElectricResistance, Temperature and
                // ElectricPotential are listed; another type that passes
                // NeedsSerializationSurrogate hits the default arm and throws. Adding a quantity
                // needs an arm in each group.
                return obj switch
                {
                    MeasurementResultResponse<ElectricCurrent> measurementResultResponseElectricCurrent =>
                        MeasurementResultSurrogated.CreateSurrogated(
                            measurementResultResponseElectricCurrent),

                    MeasurementResultResponse<ElectricResistance> measurementResultResponseElectricResistance =>
                        MeasurementResultSurrogated.CreateSurrogated(
                            measurementResultResponseElectricResistance),

                    MeasurementResultResponse<Temperature> measurementResultResponseTemperature =>
                        MeasurementResultSurrogated.CreateSurrogated(
                            measurementResultResponseTemperature),

                    MeasurementResultResponse<ElectricPotential> measurementResultResponseElectricPotential =>
                        MeasurementResultSurrogated.CreateSurrogated(
                            measurementResultResponseElectricPotential),

                    EmptyValidator<ElectricCurrent> _ =>
                        EmptyValidatorSurrogated.CreateSurrogated<ElectricCurrent>(),

                    EmptyValidator<ElectricResistance> _ =>
                        EmptyValidatorSurrogated.CreateSurrogated<ElectricResistance>(),

                    EmptyValidator<Temperature> _ =>
                        EmptyValidatorSurrogated.CreateSurrogated<Temperature>(),

                    EmptyValidator<ElectricPotential> _ =>
                        EmptyValidatorSurrogated.CreateSurrogated<ElectricPotential>(),

                    AbsoluteValuesValidator<ElectricCurrent> absoluteValuesValidatorElectricCurrent =>
                        AbsoluteValuesValidatorSurrogated.CreateSurrogated(
                            absoluteValuesValidatorElectricCurrent),

                    AbsoluteValuesValidator<ElectricResistance> absoluteValuesValidatorElectricResistance =>
                        AbsoluteValuesValidatorSurrogated.CreateSurrogated(
                            absoluteValuesValidatorElectricResistance),

                    AbsoluteValuesValidator<Temperature> absoluteValuesValidatorTemperature =>
                        AbsoluteValuesValidatorSurrogated.CreateSurrogated(
                            absoluteValuesValidatorTemperature),

                    AbsoluteValuesValidator<ElectricPotential> absoluteValuesValidatorElectricPotential =>
                        AbsoluteValuesValidatorSurrogated.CreateSurrogated(
                            absoluteValuesValidatorElectricPotential),

                    ElectricCurrent electricCurrent =>
                        QuantitySurrogated.CreateSurrogated(electricCurrent),

                    ElectricResistance electricResistance =>
                        QuantitySurrogated.CreateSurrogated(electricResistance),

                    Temperature temperature =>
                        QuantitySurrogated.CreateSurrogated(temperature),

                    ElectricPotential electricPotential =>
                        QuantitySurrogated.CreateSurrogated(electricPotential),

                    _ => throw new NotSupportedException()
                };
            }

            return obj;
        }

        /// <summary>
        /// In the current Plugin it returns surrogates for all types where classes types are names with
        /// <see cref="MeasurementResultResponseTypeName" />
        /// or
        /// <see cref="EmptyValidatorTypeName" />.
        /// </summary>
        /// <param name="type">Type to check if a surrogate should be given back.</param>
        /// <returns>
        /// A surrogate type if this plugin wants to serialize such a type; the
        /// <paramref name="type" /> parameter, otherwise.
        /// </returns>
        public Type GetSurrogateType(Type type)
        {
            // Order matters only if a type fits several checks; measurement results are tested
            // before the broad IQuantity check.
            if (NeedsSerializationSurrogateAsMeasurementResultResponse(type))
            {
                return typeof(MeasurementResultSurrogated);
            }

            if (NeedsSerializationSurrogateAsQuantity(type))
            {
                return typeof(QuantitySurrogated);
            }

            if (NeedsSerializationSurrogateAsEmptyValidator(type))
            {
                return typeof(EmptyValidatorSurrogated);
            }

            if (NeedsSerializationSurrogateAsAbsoluteValuesValidator(type))
            {
                return typeof(AbsoluteValuesValidatorSurrogated);
            }

            return type;
        }

        /// <summary>
        /// Returns whether the Type provided is a type that is serialized to a surrogated.
        /// </summary>
        /// <param name="typeToDeserialize">The type to check.</param>
        /// <returns>Whether the given type is a surrogate type.</returns>
        public bool IsSerializationSurrogate(Type typeToDeserialize)
        {
            // Must list the same four surrogate types that GetSurrogateType and
            // GetDeserializedObject handle.
            return typeToDeserialize == typeof(MeasurementResultSurrogated) ||
                   typeToDeserialize == typeof(QuantitySurrogated) ||
                   typeToDeserialize == typeof(EmptyValidatorSurrogated) ||
                   typeToDeserialize == typeof(AbsoluteValuesValidatorSurrogated);
        }

        /// <summary>
        /// In the current Plugin it returns true for all types where classes types are names with
        /// <see cref="MeasurementResultResponseTypeName" />
        /// or
        /// <see cref="EmptyValidatorTypeName" />.
        /// </summary>
        /// <param name="typeToSerialize">Type to check if a surrogate should be given back.</param>
        /// <returns>Returns whether the type is the a type that will be serialized.</returns>
        public bool NeedsSerializationSurrogate(Type typeToSerialize)
        {
            // Must agree with GetSurrogateType; a type surrogated in one but not the other would
            // be written in one form and read back in another.
            return NeedsSerializationSurrogateAsMeasurementResultResponse(typeToSerialize) ||
                   NeedsSerializationSurrogateAsQuantity(typeToSerialize) ||
                   NeedsSerializationSurrogateAsEmptyValidator(typeToSerialize) ||
                   NeedsSerializationSurrogateAsAbsoluteValuesValidator(typeToSerialize);
        }

        #endregion
    }
}
