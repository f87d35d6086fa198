/*
 * Initializes the static AutoMapper mapper, then validates the resulting configuration.
 */
using AutoMapper;
using MeasurementService.Db;

namespace MeasurementService {
    public partial class MapperConfig {
        public static void Configure() {
            Mapper.Initialize(cfg => {
                Configure(cfg);
            });

            // Must follow Initialize; throws if any destination member lacks a mapping.
            Mapper.AssertConfigurationIsValid();
        }
    }
}
