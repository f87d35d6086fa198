using AutoMapper;
using DorriNo.Common.Db;

namespace MeasurementService
{
    internal static class MappingExtensions
    {
        /// <summary>
        /// Leaves the audit fields on BaseModel unmapped, so a mapping never overwrites them and
        /// configuration validation does not report them.
        /// </summary>
        public static IMappingExpression<TSource, TDestination> IgnoreBaseModel<TSource, TDestination>(this IMappingExpression<TSource, TDestination> instance) where TDestination : BaseModel
        {
            return instance.ForMember(m => m.CreatedBy, o => o.Ignore())
                            .ForMember(m => m.CreatedDate, o => o.Ignore())
                            .ForMember(m => m.UpdatedBy, o => o.Ignore())
                            .ForMember(m => m.UpdatedDate, o => o.Ignore())
                            .ForMember(m => m.UpdateCount, o => o.Ignore());
        }
    }
}
