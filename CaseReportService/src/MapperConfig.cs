/*
 * Sets up the AutoMapper maps between case report DTOs and entities. Configure() fills the static
 * Mapper once and then checks it, while the overload only adds the maps to a given configuration
 * expression. A DTO becomes an entity without its audit fields or State, and its items get Order
 * numbers from their list position. The entity's items are sorted by that Order before it maps
 * back to a DTO. The info DTO's Description is the text of the first Html item.
 */
using AutoMapper;
using CaseReportService.Db.Data;
using CaseReportService.Dto;
using DorriNo.Common;
using DorriNo.Common.Db;
using DorriNo.Common.Utils;
using System;
using System.Linq;

namespace CaseReportService
{
    public class MapperConfig
    {
        public static void Configure()
        {
            // Initialize sets the process-wide static Mapper that Mapper.Map calls elsewhere use.
            Mapper.Initialize(cfg =>
            {
                Configure(cfg);
            });

            // Throws when any destination member is neither mapped nor ignored, which is why the
            // maps below ignore the members they leave unset.
            Mapper.AssertConfigurationIsValid();
        }

        /// <summary>
        /// Adds the maps to any configuration expression, not only the static one.
        /// </summary>
        public static void Configure(IMapperConfigurationExpression cfg)
        {
            cfg.CreateMap<CaseReportDto, CaseReport>()
                .IgnoreBaseModel()
                .ForMember(m => m.Time, map => map.MapFrom(src => DateTimeFormatter.FormatDateTime(src.Time)))
                .ForMember(m => m.State, o => o.Ignore())
                .AfterMap((caseReportDto, caseReport) =>
                {
                    // Order follows the list position of the mapped items: items A, B, C become 0,
                    // 1, 2.
                    var i = 0;
                    foreach (var caseReportItem in caseReport.Items)
                    {
                        caseReportItem.Order = i++;
                    }
                });

            cfg.CreateMap<CaseReport, CaseReportDto>()
                .BeforeMap((caseReport, caseReportDto) =>
                {
                    // Replaces the entity's own Items with a copy sorted by Order, so items stored
                    // with Order 2, 0, 1 come out in the DTO as 0, 1, 2.
                    caseReport.Items = caseReport.Items.OrderBy(i => i.Order).ToList();
                });

            // CaseReportWebDto -> CaseReportDto lives in the gateway (WebAppGatewayApi CaseReportMappingProfile): this service never receives one.

            cfg.CreateMap<CaseReportItemDto, CaseReportItem>()
                .ForMember(m => m.CaseReportId, o => o.Ignore())
                .ForMember(m => m.CaseReportVersion, o => o.Ignore())
                .ForMember(m => m.CaseReport, o => o.Ignore())
                .ForMember(m => m.Order, o => o.Ignore());

            // Items map back to DTOs by matching member names.
            cfg.CreateMap<CaseReportItem, CaseReportItemDto>();

            cfg.CreateMap<CaseReport, CaseReportInfoDto>()
                .ForMember(m => m.Description, o => o.MapFrom(GetCaseReportDescription));
        }

        /// <summary>
        /// Finds the first item whose type is Html. With no such item the result is "", and with a
        /// null ItemValue it is null. Example: "&lt;p&gt;a &amp;amp; b&lt;/p&gt;" gives "a &amp;
        /// b".
        /// </summary>
        private static string GetCaseReportDescription(CaseReport caseReport, object _)
        {
            var caseReportItem = caseReport.Items.FirstOrDefault(item => item.ItemType == Db.Data.CaseReportItemType.Html);
            
            if (caseReportItem == null)
            {
                return "";
            }

            return HtmlAsText(caseReportItem.ItemValue);
        }

        private static string HtmlAsText(string text)
        {
            if (text is null)
            {
                return null;
            }

            // Non-greedy, so each tag is removed on its own. Decoding comes after stripping, so
            // "&lt;b&gt;" survives as the text "<b>".
            text = System.Text.RegularExpressions.Regex.Replace(text, "<.*?>", string.Empty);
            text = System.Net.WebUtility.HtmlDecode(text);
            return text;
        }
    }

    /// <summary>
    /// Holds the IgnoreBaseModel helper that the CaseReportDto to CaseReport map uses.
    /// </summary>
    static class MappingExtensions
    {
        /// <summary>
        /// Only applies where the destination derives from BaseModel. It ignores all five audit
        /// fields, so the mapping leaves them as they are and the configuration check still passes.
        /// </summary>
        public static IMappingExpression<TSource, TDestination> IgnoreBaseModel<TSource, TDestination>(
          this IMappingExpression<TSource, TDestination> instance) where TDestination : BaseModel
        {
            return instance.ForMember(m => m.CreatedBy, opt => opt.Ignore())
                                .ForMember(m => m.CreatedDate, opt => opt.Ignore())
                                .ForMember(m => m.UpdatedBy, opt => opt.Ignore())
                                .ForMember(m => m.UpdatedDate, opt => opt.Ignore())
                                .ForMember(m => m.UpdateCount, opt => opt.Ignore());
        }
    }
}
