/*
 * Maps a fixed set of serializable types (measurement, simulation and transmission settings,
 * percentage validators and the *Surrogated classes) to constant GUIDs and back. Lookups in both
 * directions read one static dictionary that is built once when the type is initialized.
 * Type-to-GUID lookups scan the dictionary's values one by one, while GUID-to-type lookups use the
 * key directly. The ICache members only read that dictionary: nothing adds or removes entries at
 * run time, so a GUID that is not listed here can never be resolved. The only per-instance state
 * is the defining assembly, which is used to ask a resolver which plugin owns these types.
 */
#region Using Directives

#region

using Pelterix.EmbeddedTestBench.Core.Interfaces;
using Pelterix.EmbeddedTestBench.Plugin.Digistant.Model.TransmissionSettings;
using Pelterix.EmbeddedTestBench.Plugin.Digistant.Model.Validation;
using Pelterix.EmbeddedTestBench.Plugin.Digistant.Resources;
using Pelterix.EmbeddedTestBench.Plugin.Digistant.Serialization;

#endregion

#endregion

namespace Pelterix.EmbeddedTestBench.Plugin.Digistant.Model.MeasurementSettings.Helper
{
    /// <summary>
    /// Serves both as the data-contract type provider and as a read-only cache. All instances share
    /// the same static map, so creating several providers costs only the assembly lookup.
    /// </summary>
    public sealed class DigistantDataContractTypeProvider : IAdditionalDataContractTypeProvider, ICache<Guid, Type>
    {
        /// <summary>
        /// The "B" format is 32 hex digits in hyphenated groups inside braces. ParseExact rejects
        /// any other layout with a FormatException, and because the fields below are static, such
        /// an error would surface as a type-initialization failure of this class.
        /// </summary>
        private const string GuidFormat = "B";

        #region Static Fields

        /// <summary>
        /// Each GUID is the identifier that MapToGuid hands out for its type. Changing a value
        /// means GUIDs produced before the change no longer resolve through GetFromCache or
        /// TryResolveType.
        /// </summary>
        private static readonly Guid currentMeasurementSettingsGuid =
            Guid.ParseExact(
                "{901BA49C-6012-4FB3-B94D-C378F72BA33C}",
                GuidFormat);

        private static readonly Guid internalThermocoupleMeasurementSettingsGuid =
            Guid.ParseExact(
                "{36EACF87-D3EB-47C2-91AD-9630EA697A5A}",
                GuidFormat);

        private static readonly Guid manualThermocoupleMeasurementSettingsGuid =
            Guid.ParseExact(
                "{DC957425-1B4B-4656-9A31-119C4BBE3BE0}",
                GuidFormat);

        private static readonly Guid externalThermocoupleMeasurementSettingsGuid =
            Guid.ParseExact(
                "{0727D8AB-9575-4CE7-A5A7-7F49A611D35D}",
                GuidFormat);

        private static readonly Guid rtdTemperatureMeasurementSettingsGuid =
            Guid.ParseExact(
                "{125CDF8F-1BB7-4304-873B-C81D0DCDFA44}",
                GuidFormat);

        private static readonly Guid resistanceMeasurementSettingsGuid =
            Guid.ParseExact(
                "{33F7F983-57AC-4A7F-85DB-37B9542E699D}",
                GuidFormat);

        private static readonly Guid thermocoupleVoltageTransducer0to20mAMeasurementSettingsGuid =
            Guid.ParseExact(
                "{A4029ACF-69E3-4E3D-A1ED-AB24015C339D}",
                GuidFormat);

        private static readonly Guid thermocoupleVoltageTransducer4to20mAMeasurementSettingsGuid =
            Guid.ParseExact(
                "{E87F4ED7-C81E-4E19-BDC9-541E5A59993D}",
                GuidFormat);

        private static readonly Guid voltageMeasurementSettingsGuid =
            Guid.ParseExact(
                "{D9B4F255-670C-4B20-8B49-4A658EF5D110}",
                GuidFormat);

        private static readonly Guid currentTransmissionSettingsGuid =
            Guid.ParseExact(
                "{C851C68D-C3B5-44E6-BEFF-1608B10A5641}",
                GuidFormat);

        private static readonly Guid thermocoupleSimulationSettingsGuid =
            Guid.ParseExact(
                "{CBF5C0CF-892E-4541-B2CF-BF7A764AB8C2}",
                GuidFormat);

        private static readonly Guid thermocoupleSimulationManualReferenceJunctionSettingsGuid =
            Guid.ParseExact(
                "{ED604055-8A92-47B8-99E3-6D2D91366C5A}",
                GuidFormat);

        private static readonly Guid thermocoupleSimulationExternalReferenceJunctionSettingsGuid =
            Guid.ParseExact(
                "{371F5690-7361-4594-9109-C76BB38CBE53}",
                GuidFormat);

        private static readonly Guid rtdResistanceSimulationSettingsGuid =
            Guid.ParseExact(
                "{410BB95F-BEE7-4787-9C8D-6E2906286944}",
                GuidFormat);

        private static readonly Guid rtdThermometerSimulationSettingsGuid =
            Guid.ParseExact(
                "{5F87BC15-15A5-4EEA-B97A-FA426E828E28}",
                GuidFormat);

        private static readonly Guid thermocoupleVoltageTransducer0to20mASimulationSettingsGuid =
            Guid.ParseExact(
                "{867F3C24-326D-40FF-B2AA-0AABFB039E3A}",
                GuidFormat);

        private static readonly Guid thermocoupleVoltageTransducer4to20mASimulationSettingsGuid =
            Guid.ParseExact(
                "{1EFBC9F6-C192-43FB-9B01-83D3A66DFF71}",
                GuidFormat);

        private static readonly Guid voltageTransmissionSettingsGuid =
            Guid.ParseExact(
                "{6F26D29D-E9F1-49AD-B0CE-AB09F4DBBA6D}",
                GuidFormat);

        private static readonly Guid electricCurrentPercentageValidatorGuid =
            Guid.ParseExact(
                "{5788F337-C255-401F-B725-8422B1C9B7BB}",
                GuidFormat);

        private static readonly Guid electricPotentialPercentageValidatorGuid =
            Guid.ParseExact(
                "{A40C2BAF-CD1D-4163-8682-37238C968F40}",
                GuidFormat);

        private static readonly Guid electricResistancePercentageValidatorGuid =
            Guid.ParseExact(
                "{16A6DBB4-AEA9-43C2-A63F-F3078932F7D6}",
                GuidFormat);

        private static readonly Guid temperaturePercentageValidatorGuid =
            Guid.ParseExact(
                "{12B38198-163B-4C2D-BE83-10CD550C8BF1}",
                GuidFormat);

        private static readonly Guid measurementResultSurrogatedGuid =
            Guid.ParseExact(
                "{1612D0EE-C977-4F12-B9B9-9CF0D4230C3B}",
                GuidFormat);

        private static readonly Guid quantitySurrogatedGuid =
            Guid.ParseExact(
                "{05F64C8B-3558-4764-8E7A-E71193FE6B22}",
                GuidFormat);

        private static readonly Guid emptyValidatorSurrogatedGuid =
            Guid.ParseExact(
                "{5C4D2A44-8230-4DE9-B814-EDBB9E559EA2}",
                GuidFormat);

        private static readonly Guid absoluteValuesValidatorSurrogatedGuid =
            Guid.ParseExact(
                "{1BC0DBCE-7597-4E0A-8B9D-A5D3C0F8D893}",
                GuidFormat);

        /// <summary>
        /// Static initializers run in textual order, so this dictionary must stay below the GUID
        /// fields. If it moved above them, every key would still hold its default value, the second
        /// Add would hit a duplicate key, and the class would fail to initialize. The same
        /// ArgumentException occurs if two fields are given equal GUIDs. To add a mapped type, add
        /// a new unique GUID field above this one and an entry here.
        /// </summary>
        private static readonly Dictionary<Guid, Type> mappedTypes = new()
        {
            { currentMeasurementSettingsGuid, typeof(CurrentMeasurementSettings) },
            { internalThermocoupleMeasurementSettingsGuid, typeof(InternalThermocoupleMeasurementSettings) },
            { manualThermocoupleMeasurementSettingsGuid, typeof(ManualThermocoupleMeasurementSettings) },
            { externalThermocoupleMeasurementSettingsGuid, typeof(ExternalThermocoupleMeasurementSettings) },
            { rtdTemperatureMeasurementSettingsGuid, typeof(RtdTemperatureMeasurementSettings) },
            { resistanceMeasurementSettingsGuid, typeof(ResistanceMeasurementSettings) },
            {
                thermocoupleVoltageTransducer0to20mAMeasurementSettingsGuid,
                typeof(ThermocoupleVoltageTransducer0to20mAMeasurementSettings)
            },
            {
                thermocoupleVoltageTransducer4to20mAMeasurementSettingsGuid,
                typeof(ThermocoupleVoltageTransducer4to20mAMeasurementSettings)
            },
            { voltageMeasurementSettingsGuid, typeof(VoltageMeasurementSettings) },
            { currentTransmissionSettingsGuid, typeof(CurrentTransmissionSettings) },
            { thermocoupleSimulationSettingsGuid, typeof(ThermocoupleSimulationSettings) },
            {
                thermocoupleSimulationManualReferenceJunctionSettingsGuid,
                typeof(ThermocoupleSimulationManualReferenceJunctionSettings)
            },
            {
                thermocoupleSimulationExternalReferenceJunctionSettingsGuid,
                typeof(ThermocoupleSimulationExternalReferenceJunctionSettings)
            },
            { rtdResistanceSimulationSettingsGuid, typeof(RtdResistanceSimulationSettings) },
            { rtdThermometerSimulationSettingsGuid, typeof(RtdThermometerSimulationSettings) },
            {
                thermocoupleVoltageTransducer0to20mASimulationSettingsGuid,
                typeof(ThermocoupleVoltageTransducer0to20mASimulationSettings)
            },
            {
                thermocoupleVoltageTransducer4to20mASimulationSettingsGuid,
                typeof(ThermocoupleVoltageTransducer4to20mASimulationSettings)
            },
            { voltageTransmissionSettingsGuid, typeof(VoltageTransmissionSettings) },
            { measurementResultSurrogatedGuid, typeof(MeasurementResultSurrogated) },
            { quantitySurrogatedGuid, typeof(QuantitySurrogated) },
            { emptyValidatorSurrogatedGuid, typeof(EmptyValidatorSurrogated) },
            { electricCurrentPercentageValidatorGuid, typeof(ElectricCurrentPercentageValidator) },
            { electricPotentialPercentageValidatorGuid, typeof(ElectricPotentialPercentageValidator) },
            { electricResistancePercentageValidatorGuid, typeof(ElectricResistancePercentageValidator) },
            { temperaturePercentageValidatorGuid, typeof(TemperaturePercentageValidator) },
            { absoluteValuesValidatorSurrogatedGuid, typeof(AbsoluteValuesValidatorSurrogated) }
        };

        #endregion

        #region Instance Fields

        /// <summary>
        /// Recorded so that SourcePlugin asks the resolver about the assembly that defines these
        /// types, not about the caller's assembly.
        /// </summary>
        private readonly System.Reflection.Assembly containingAssembly;

        #endregion

        #region Constructors and Destructors

        public DigistantDataContractTypeProvider()
        {
            // The assembly that defines this provider, regardless of where the provider is created.
            containingAssembly = typeof(DigistantDataContractTypeProvider).Assembly;
        }

        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// Compares each stored Type by exact equality, so a subclass or a closed generic form of a
        /// mapped type returns false. Null also returns false because no stored value is null.
        /// </summary>
        public bool CanMap(Type type)
        {
            return mappedTypes.Any(kvp => kvp.Value == type);
        }

        /// <summary>
        /// Checks for null first so that a null argument raises ArgumentNullException rather than
        /// the NotSupportedException used for unmapped types. The value collection is walked twice,
        /// once by CanMap and once by First. Example: typeof(VoltageMeasurementSettings) passes
        /// CanMap, and First returns voltageMeasurementSettingsGuid.
        /// </summary>
        public Guid MapToGuid(Type type)
        {
            if (type == null)
            {
                throw new ArgumentNullException(nameof(type));
            }

            if (!CanMap(type))
            {
                // The resource format string receives the type's full name and is formatted with
                // the current thread's culture, so the message follows the user's locale.
                throw new NotSupportedException(
                    string.Format(
                        System.Threading.Thread.CurrentThread.CurrentCulture,
                        ExceptionMessages.CannotMapTypeFormat,
                        type.FullName.ToString()));
            }

            return mappedTypes.First(kvp => kvp.Value == type)
                .Key;
        }

        /// <summary>
        /// Returns whatever the resolver finds for the defining assembly. The result is nullable,
        /// so callers must handle the case where no loaded plugin claims it.
        /// </summary>
        public IPlugin? SourcePlugin(IPluginResolver pluginResolver)
        {
            if (pluginResolver == null)
            {
                throw new ArgumentNullException(nameof(pluginResolver));
            }

            return pluginResolver.GetPluginFromLoadedAssembly(containingAssembly);
        }

        /// <summary>
        /// Same check as TryResolveType but without returning the type. The answer for a given GUID
        /// never changes during the process lifetime.
        /// </summary>
        public bool ExistsInCache(Guid key)
        {
            return mappedTypes.ContainsKey(key);
        }

        /// <summary>
        /// On a miss this returns false and resolvedType is left at its default, so callers must
        /// test the return value before using the out parameter.
        /// </summary>
        public bool TryResolveType(Guid key, out Type resolvedType)
        {
            return mappedTypes.TryGetValue(key, out resolvedType);
        }

        /// <summary>
        /// This is the throwing counterpart of TryResolveType. An unknown GUID raises
        /// KeyNotFoundException carrying the resource message rather than the dictionary's own
        /// wording.
        /// </summary>
        public Type GetFromCache(Guid key)
        {
            if (mappedTypes.TryGetValue(key, out Type? resolvedType))
            {
                return resolvedType;
            }

            throw new KeyNotFoundException(ExceptionMessages.GuidNotResolvable);
        }

        #endregion
    }
}
