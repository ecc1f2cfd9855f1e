/*
 * A serializable form of MeasurementResultResponse<TQuantity> made of two required strings: the
 * quantity type's simple name and the measured value as invariant-culture text. On read,
 * CreateMeasurementResultResponse finds the UnitsNet type with that name, parses the text back
 * into a quantity and constructs the closed generic response around it. Because both fields are
 * marked IsRequired, a record missing either of them fails during deserialization, before this
 * class is ever asked to rebuild anything.
 */
#region Using Directives

#region

using System.Globalization;
using System.Reflection;
using System.Runtime.Serialization;

using Pelterix.EmbeddedTestBench.Plugin.Digistant.Model.EnquiryCommands;
using Pelterix.EmbeddedTestBench.Plugin.Digistant.Resources;

using UnitsNet;

#endregion

#endregion

namespace Pelterix.EmbeddedTestBench.Plugin.Digistant.Model.MeasurementSettings.Helper
{
    [DataContract(Name = "MeasurementResult")]
    public sealed class MeasurementResultSurrogated
    {
        private static readonly Assembly unitsNetAssembly = typeof(IQuantity).Assembly;

        private static readonly Type measurementResultResponseType =
            typeof(MeasurementResultResponse<>);

        #region Instance Fields

        [DataMember(IsRequired = true)]
        private readonly string quantityName;

        [DataMember(IsRequired = true)]
        private readonly string quantityValue;

        #endregion

        #region Constructors and Destructors

        private MeasurementResultSurrogated(
            string quantityName,
            string quantityValue)
        {
            this.quantityName = quantityName;
            this.quantityValue = quantityValue;
        }

        #endregion

        #region Public Methods and Operators

        public static MeasurementResultSurrogated CreateSurrogated<TQuantity>(
            MeasurementResultResponse<TQuantity> measurementResultResponse)
            where TQuantity :
            IQuantity
        {
            if (measurementResultResponse == null)
            {
                throw new ArgumentNullException(nameof(measurementResultResponse));
            }

            string quantityName = typeof(TQuantity).Name;
            // The value is written with the invariant culture and parsed below with the same
            // culture, so decimal separators survive a round trip between machines with different
            // regional settings.
            string quantityValue =
                measurementResultResponse.MeasuredValue.ToString(
                    CultureInfo.InvariantCulture);

            return new MeasurementResultSurrogated(quantityName, quantityValue);
        }

        public object CreateMeasurementResultResponse()
        {
            try
            {
                // The name is matched case-insensitively against the public types of the UnitsNet
                // assembly only. If no type matches, First throws, and the catch below converts
                // that exception.
                Type quantityType = unitsNetAssembly.ExportedTypes.First(
                    type => string.Equals(type.Name, quantityName, StringComparison.OrdinalIgnoreCase));

                var quantity = Quantity.Parse(CultureInfo.InvariantCulture, quantityType, quantityValue);

                // The parsed quantity is passed as the single constructor argument, so
                // MeasurementResultResponse<T> must keep a public constructor that takes the
                // quantity, the same one EmptyMeasurementParser calls.
                object? measurementResultResponse =
                    Activator.CreateInstance(measurementResultResponseType.MakeGenericType(quantityType), quantity);
                return measurementResultResponse;
            }
            catch (Exception e)
            {
                // Parse, lookup and construction errors all become InvalidDataContractException,
                // with the cause kept as the inner exception.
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
