/*
 * Serializes a single UnitsNet quantity as its runtime type's simple name plus invariant-culture
 * text. It restores the quantity by finding the exported UnitsNet type with that name and parsing
 * the text with Quantity.Parse. Unlike the other surrogates, it returns the quantity itself rather
 * than a wrapper around it, typed as IQuantity.
 */
#region Using Directives

using System.Globalization;
using System.Reflection;

using Pelterix.EmbeddedTestBench.Core.Interfaces;
using Pelterix.EmbeddedTestBench.Plugin.Digistant.Model.EnquiryCommands;
using Pelterix.EmbeddedTestBench.Plugin.Digistant.Model.Validation;
using Pelterix.EmbeddedTestBench.Plugin.Digistant.Resources;

using UnitsNet;

#endregion

namespace Pelterix.EmbeddedTestBench.Plugin.Digistant.Model.MeasurementSettings.Helper
{
    [System.Runtime.Serialization.DataContract(Name = "Quantity")]
    public sealed class QuantitySurrogated
    {
        #region Static Fields

        private static readonly Assembly unitsNetAssembly = typeof(IQuantity).Assembly;

        #endregion

        #region Instance Fields

        [System.Runtime.Serialization.DataMember(IsRequired = true)]
        private readonly string quantityName;

        [System.Runtime.Serialization.DataMember(IsRequired = true)]
        private readonly string quantityValue;

        #endregion

        #region Constructors and Destructors

        private QuantitySurrogated(
            string quantityName,
            string quantityValue)
        {
            this.quantityName = quantityName;
            this.quantityValue = quantityValue;
        }

        #endregion

        #region Public Methods and Operators

        public static QuantitySurrogated CreateSurrogated<TUnitType>(IQuantity<TUnitType> quantity)
            where TUnitType : Enum
        {
            if (quantity == null)
            {
                throw new ArgumentNullException(nameof(quantity));
            }

            // The generic argument is the unit enum, not the quantity, so the quantity type's name
            // has to come from GetType on the instance.
            string? quantityName = quantity.GetType()
                .Name;
            // The text is formatted with the invariant culture to match the culture CreateQuantity
            // passes to Quantity.Parse.
            string quantityValue = quantity.ToString(CultureInfo.InvariantCulture);
            return new QuantitySurrogated(quantityName, quantityValue);
        }

        public IQuantity CreateQuantity()
        {
            try
            {
                // Case-insensitive match on the simple name within UnitsNet's exported types. If
                // no type matches, First throws, and the catch below wraps that exception.
                Type quantityType = unitsNetAssembly.ExportedTypes.First(
                    type => string.Equals(type.Name, quantityName, StringComparison.OrdinalIgnoreCase));
                return Quantity.Parse(CultureInfo.InvariantCulture, quantityType, quantityValue);
            }
            catch (Exception e)
            {
                // Lookup and parse failures both reach the serializer as
                // InvalidDataContractException, with the original exception as the inner
                // exception.
                throw new
                    System.Runtime.Serialization.InvalidDataContractException(
                        ExceptionMessages.
                            SurrogatedFailure,

                        e);
            }
        }

        #endregion
    }
}
