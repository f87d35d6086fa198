/*
 * Routes requests under api/libraries to the library, license, indicator-library and tenant
 * service clients, and merges their replies into the gateway's DTOs. The synchronize action checks
 * the current tenant's credit balance against the summed cost of the chosen library versions. It
 * then buys the licensed items of each library before handing the request to the indicator-library
 * service. Read actions add cost figures, indicator counts or license flags to the library
 * service's data, using AutoMapper profiles defined elsewhere. The controller keeps no mutable
 * state of its own; every call works only through the injected clients and the current user
 * context.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web.Http;
using AutoMapper;
using DorriNo.Common.Web;
using DorriNo.Common.Web.Audit;
using DorriNo.Common.Web.Exceptions;
using MeasurementService.Client;
using MeasurementService.Dto;
using DorriNo.Common.Token;
using DorriNo.Common.Web.Validation;
using log4net;
using Swashbuckle.Swagger.Annotations;
using TenantService.Client;
using TenantService.Dto;
using WebAppGatewayApi.Dto;
using WebAppGatewayApi.Dto.Validation;
using WebAppGatewayApi.Measurement.Dto;
using RalvoRix.Client;
using RalvoRix.Dto;
using ApplicationException = System.ApplicationException;
using AuditLogService.Client;

namespace WebAppGatewayApi.Controllers
{
    /// <summary>
    /// Literal routes such as synchronize, search, cost and indicator/{indicatorId} share this
    /// prefix with the {libraryId} routes; Web API attribute routing ranks literal segments ahead
    /// of parameters, so they are not captured as library ids.
    /// </summary>
    [RoutePrefix("api/libraries")]
    public class LibraryController : DorriNoApiController
    {
        private readonly ILibraryApi libraryApi;
        private readonly ILicenseApi licenseApi;
        private readonly IIndicatorLibraryApi indicatorLibraryApi;
        private readonly IAuditLogApi _auditLogApi;
        private readonly ILog log;
        private readonly ITenantApi tenantApi;
        private readonly IUserContext userContext;


        /// <summary>
        /// All dependencies are stored exactly as given; the constructor does no null checks, so a
        /// missing client only fails when an action first uses it.
        /// </summary>
        public LibraryController(ILibraryApi libraryApi, ILicenseApi licenseApi, IIndicatorLibraryApi indicatorLibraryApi, IAuditLogApi auditLogApi, ILog log,
            ITenantApi tenantApi, IUserContext userContext)
        {
            this.libraryApi = libraryApi;
            this.licenseApi = licenseApi;
            this.indicatorLibraryApi = indicatorLibraryApi;
            this._auditLogApi = auditLogApi;
            this.log = log;
            this.tenantApi = tenantApi;
            this.userContext = userContext;
        }

        /// <summary>
        /// The credit check runs before any license is bought, so a tenant who is short pays
        /// nothing and receives 402 Payment Required.
        /// </summary>
        [HttpPost]
        [Route("synchronize")]
        [Audit]
        [SwaggerResponse(HttpStatusCode.PaymentRequired)]
        public async Task SendToIndicator(LibrariesToIndicatorDto librariesToIndicator)
        {
            // Reads the Count of both id lists, so a request with either list null throws here
            // before any service is called.
            log.Info($"Send {librariesToIndicator.LibraryIds.Count} libraries to {librariesToIndicator.IndicatorIds.Count} indicators");

            var tenantId = userContext.CurrentTenant;
            // The balance is read before the cost is computed and is not read again, so the check
            // uses a single snapshot of the balance.
            var balance = (await tenantApi.GetTenantBalance(tenantId)).Balance;
            var cost = await GetTotalCost(librariesToIndicator.LibraryIds);
            // The comparison is strict, so an exact balance is enough: balance 12 with CostToUse
            // 12 goes ahead, and balance 10 with CostToUse 12 is refused.
            if (balance < cost.CostToUse)
            {
                var errorMessage = $"Insufficient credits on tenant {tenantId}. Balance: {balance}, cost to use: {cost.CostToUse}.";
                log.Info(errorMessage);
                throw CustomException(HttpStatusCode.PaymentRequired, errorMessage);
            }

            // Select with an async lambda is lazy and starts nothing by itself; each purchase
            // starts only when the foreach below asks for the next element. Version.Value throws
            // InvalidOperationException for a key that has no version.
            var buyTasks = LibraryKey.GetLibraryKeys(librariesToIndicator.LibraryIds).Select(async l =>
            {

                var ids = await libraryApi.GetLicensedItemIds(l.Id, l.Version.Value);
                var items = ids.LicencedItemIdList;

                // Libraries with no licensed items skip the license call entirely.
                if (items.Count > 0)
                {
                    await licenseApi.BuyLicensedItems(
                        new LicensedItemsDto
                        {
                            LibraryId = l.Id,
                            LicensedItemIds = items
                        }
                        );
                }
            });

            // Each task is awaited before the enumerator creates the next one, so purchases run
            // one library at a time. The first one that fails stops the loop with its exception.
            foreach (var buyTask in buyTasks)
            {
                await buyTask;
            }

            // Reached only after every purchase has completed without throwing.
            await indicatorLibraryApi.SendToIndicator(librariesToIndicator);
        }


        /// <summary>
        /// Only libraries that have a published or a draft version are returned. The indicator
        /// count comes from the published version alone, so a library with only a draft reports 0.
        /// The counts are fetched concurrently, and Task.WhenAll returns the results in the
        /// filtered input order.
        /// </summary>
        [HttpGet]
        [Route("")]
        public async Task<IEnumerable<LibraryWithIndicatorCountDto>> GetLibraries(string language)
        {
            var allLibraries = await libraryApi.GetLibraries(language);

            var infoTasks = allLibraries.LibrariesWithExtendedInfo
                .Where(library => library.Versions.PublishedVersion.HasValue 
                            || library.Versions.DraftVersion.HasValue)
                .Select(
                    async library =>
                    {
                        var mappedLibrary = Mapper.Map<LibraryWithIndicatorCountDto>(library);
                        if (library.Versions?.PublishedVersion != null)
                        {
                            mappedLibrary.IndicatorCount = await indicatorLibraryApi.GetIndicatorCount(library.Id, library.Versions.PublishedVersion.Value);
                        }
                        else
                        {
                            mappedLibrary.IndicatorCount = 0;
                        }

                        return mappedLibrary;
                    }
                );

            return await Task.WhenAll(infoTasks);
        }

        /// <summary>
        /// Passes a null version, so the library service picks the version; cost is then computed
        /// for whichever version comes back.
        /// </summary>
        [HttpGet]
        [Route("{libraryId}")]
        public async Task<LibraryWithCostDto> GetLibrary(string libraryId, string language = null)
        {
            return await GetLibraryWithCost(libraryId, null, language);
        }

        [HttpGet]
        [Route("{libraryId}/{libraryVersion}")]
        public async Task<LibraryWithCostDto> GetLibrary(string libraryId, int libraryVersion, string language = null)
        {
            return await GetLibraryWithCost(libraryId, libraryVersion, language);
        }

        [HttpPut]
        [Route("{libraryId}/{libraryVersion}")]
        [Audit]
        public async Task UpdateLibrary(string libraryId, int libraryVersion, LibraryBaseDto dto)
        {
            await libraryApi.UpdateLibrary(libraryId, libraryVersion, dto);
        }

        [HttpPost]
        [Route("")]
        [Audit]
        public async Task AddLibrary(LibraryBaseDto dto)
        {
            await libraryApi.CreateLibrary(dto);
        }

        /// <summary>
        /// Creates a new version of the library and returns its number to the caller.
        /// </summary>
        [HttpPost]
        [Route("{libraryId}")]
        [CheckModelForNull]
        [Audit]
        public async Task<CheckOutResultDto> CheckOut(string libraryId)
        {
            return new CheckOutResultDto
            {
                Version = await libraryApi.AddNewVersionOfLibrary(libraryId)
            };
        }

        /// <summary>
        /// Check-in sets the version's state back to Draft.
        /// </summary>
        [HttpPost]
        [Route("{libraryId}/{libraryVersion}/checkin")]
        [Audit]
        public async Task CheckIn(string libraryId, int libraryVersion)
        {
            await libraryApi.UpdateLibraryState(libraryId, libraryVersion, LibraryState.Draft, null);
        }

        /// <summary>
        /// Refuses to publish a version with no items and returns 400 in that case. The item count
        /// and the state change are two separate service calls.
        /// </summary>
        [HttpPost]
        [Route("{libraryId}/{libraryVersion}/publish")]
        [Audit]
        public async Task Publish(string libraryId, int libraryVersion)
        {
            var count = await libraryApi.CountLibraryItems(libraryId, libraryVersion);
            if (count < 1)
            {
                var error = $"Cannot publish empty library {libraryId}/{libraryVersion}.";
                log.Error(error);
                throw CustomException(HttpStatusCode.BadRequest, error);
            }
            await libraryApi.UpdateLibraryState(libraryId, libraryVersion, LibraryState.Published, null);
        }

        /// <summary>
        /// Discarding marks the version with the DiscardedVersion state instead of deleting it.
        /// </summary>
        [HttpDelete]
        [Route("{libraryId}/{libraryVersion}")]
        [Audit]
        public async Task Discard(string libraryId, int libraryVersion)
        {
            await libraryApi.UpdateLibraryState(libraryId, libraryVersion, LibraryState.DiscardedVersion, null);
        }

        [HttpDelete]
        [Route("{libraryId}")]
        [Audit]
        public async Task RemoveLibrary(string libraryId, string language = null)
        {
            await libraryApi.RemoveLibrary(libraryId, language);
        }

        /// <summary>
        /// Costs are requested per library id only, not per version, and are matched to items by
        /// ObjectId. ToDictionary throws ArgumentException if the license service returns the same
        /// ObjectId twice.
        /// </summary>
        [HttpGet]
        [Route("{libraryId}/{libraryVersion}/items")]
        public async Task<IEnumerable<LibraryItemInfoWithCostDto>> GetLibraryItems(string libraryId, int libraryVersion, string language, [FromUri]FilterParameters parameters)
        {
            var items = await libraryApi.GetLibraryItems(libraryId, libraryVersion, language, parameters);

            var costs = (await licenseApi.GetCostPerItem(libraryId)).ToDictionary(key => key.ObjectId, value => value);

            var result = Mapper.Map<IEnumerable<LibraryItemInfoWithCostDto>>(items);
            // Items without a cost entry keep whatever values the mapping gave them. The loop
            // writes into the mapped objects, and that same collection is returned.
            foreach (var item in result)
            {
                if (costs.ContainsKey(item.Id))
                {
                    var cost = costs[item.Id];
                    item.CurrentValue = cost.CurrentValue;
                    item.CostToUse = cost.CostToUse;
                }
            }

            return result;
        }

        [HttpGet]
        [Route("search")]
        public async Task<IEnumerable<LibrarySearchItemDto>> GetLibraryItemsMatching(string search, string language)
        {
            return await libraryApi.GetLibraryItemsMatching(search, language);
        }

        /// <summary>
        /// The library service reports success as a bool: true becomes 200 OK and false becomes 400
        /// Bad Request. The nullable versions are passed through unchanged.
        /// </summary>
        [HttpGet]
        [Route("{libraryId}/{libraryVersion}/items/{libraryItemId}/copyfrom/{copyLibraryId}/{copyLibraryVersion}/items/{copyLibraryItemId}")]
        public async Task<IHttpActionResult> CopyFrom(string libraryId, int? libraryVersion, string libraryItemId, string copyLibraryId, int? copyLibraryVersion, string copyLibraryItemId)
        {
            var returnValue = await libraryApi.CopyFrom(libraryId, libraryVersion, libraryItemId, copyLibraryId, copyLibraryVersion, copyLibraryItemId);
            
            if (returnValue)
                return Ok();
            else
                return BadRequest();
        }

        [HttpGet]
        [Route("{libraryId}/{libraryVersion}/items/{libraryItemId}")]
        public async Task<LibraryItemDetailsWebDto> GetLibraryItem(string libraryId, int? libraryVersion, string libraryItemId, string language)
        {
            LibraryItemDetailsDto item = null;
            // With no version, the overload without a version number is used, so the library
            // service picks the version.
            if (!libraryVersion.HasValue)
                item = await libraryApi.GetLibraryItem(libraryId, libraryItemId, language);
            else
                item = await libraryApi.GetLibraryItem(libraryId, libraryVersion.Value, libraryItemId, language);

            var returnValue = Mapper.Map<LibraryItemDetailsWebDto>(item);
            // The license flag is looked up by library and item id only, regardless of which
            // version was loaded.
            returnValue.IsLicensed = await licenseApi.IsLicensed(libraryId, libraryItemId);
            return returnValue;
        }

        /// <summary>
        /// Item ids that the library service reports as licensed are registered with the license
        /// service. That call is skipped when there are none, and the library service's result is
        /// returned unchanged.
        /// </summary>
        [HttpPost]
        [Route("{libraryId}/items")]
        [CheckModelForNull]
        [Audit]
        public async Task<AddLibraryItemsResultDto> AddLibraryItems(string libraryId, AddLibraryItemsDto addLibraryItemsDto)
        {
            var ret = await libraryApi.AddLibraryItems(libraryId, addLibraryItemsDto);
            if (ret.LicensedItemIds.Any())
                await licenseApi.AddLicensedItems(new LicensedItemsDto
                {
                    LibraryId = libraryId,
                    LicensedItemIds = ret.LicensedItemIds
                });

            return ret;
        }

        [HttpPut]
        [Route("{libraryId}/items/{libraryItemId}")]
        [Audit]
        public async Task UpdateLibraryItem(string libraryId, string libraryItemId, LibraryItemWebDto dto)
        {
            await libraryApi.UpdateLibraryItem(libraryId, libraryItemId, Mapper.Map<LibraryItemDto>(dto));
        }

        [HttpDelete]
        [Route("{libraryId}/items/")]
        [Audit]
        public async Task RemoveLibraryItems(string libraryId, RemoveLibraryItemsDto dto)
        {
            await libraryApi.RemoveLibraryItems(libraryId, dto);
        }

        /// <summary>
        /// Library strings are turned into keys by LibraryKey.GetLibraryKeys, and the per-library
        /// costs are summed. An empty list yields 0 for both totals, because Sum over nothing is 0.
        /// SendToIndicator calls this method directly for its credit check.
        /// </summary>
        [HttpGet]
        [Route("cost")]
        public async Task<CostDto> GetTotalCost([FromUri]IEnumerable<string> libraries)
        {
            var libraryKeys = LibraryKey.GetLibraryKeys(libraries);

            var costs = await GetLibraryCosts(libraryKeys);

            return new CostDto
            {
                CurrentValue = costs.Sum(c => c.CurrentValue),
                CostToUse = costs.Sum(c => c.CostToUse)
            };
        }

        /// <summary>
        /// One task per key runs concurrently, with WhenAll preserving key order. Unlike the
        /// purchase path, GetCost is called even when a library has no licensed items. Each key
        /// must carry a version, or Value throws.
        /// </summary>
        private async Task<CostDto[]> GetLibraryCosts(IEnumerable<LibraryKey> libraryKeys)
        {
            var costTasks = libraryKeys.Select(async l =>
            {
                var ids = await libraryApi.GetLicensedItemIds(l.Id, l.Version.Value);
                var items = ids.LicencedItemIdList;
                return await licenseApi.GetCost(new LicensedItemsDto
                {
                    LibraryId = l.Id,
                    LicensedItemIds = items
                });
            });

            return await Task.WhenAll(costTasks);
        }

        /// <summary>
        /// The licensed ids are fetched for library.Version, the version actually returned, so a
        /// null request version still prices the version the service chose.
        /// </summary>
        private async Task<LibraryWithCostDto> GetLibraryWithCost(string libraryId, Int32? libraryVersion, string language)
        {
            var library = await libraryApi.GetLibrary(libraryId, libraryVersion, language);
            var ids = await libraryApi.GetLicensedItemIds(libraryId, library.Version);
            var items = ids.LicencedItemIdList;
            var cost = await licenseApi.GetCost(new LicensedItemsDto
            {
                LibraryId = libraryId,
                LicensedItemIds = items
            });

            // The cost travels to the mapping through the context item named "cost", so the
            // mapping profile must read that exact key.
            return Mapper.Map<LibraryWithCostDto>(library, opt =>
            {
                opt.Items["cost"] = cost;
            });
        }

        /// <summary>
        /// Library details are fetched concurrently for each indicator link. A library the service
        /// no longer has (404) becomes a placeholder instead of failing the whole list.
        /// </summary>
        [HttpGet]
        [Route("indicator/{indicatorId}")]
        public async Task<IEnumerable<IndicatorWithLibraryInfoDto>> GetByIndicator(string indicatorId)
        {
            var indicatorLibraries = await indicatorLibraryApi.GetByIndicator(indicatorId);

            var infoTask = indicatorLibraries.Select(async indicatorLibrary =>
            {
                try
                {
                    var returnValue = await libraryApi.GetLibrary(indicatorLibrary.LibraryId, indicatorLibrary.LibraryVersion, null);
                    
                    return new IndicatorWithLibraryInfoDto
                    {
                        State = indicatorLibrary.State,
                        IndicatorCount = indicatorLibrary.IndicatorCount,
                        LibraryId = returnValue.Id,
                        LibraryVersion = returnValue.Version,
                        Languages = returnValue.Languages,
                        ItemCount = returnValue.ItemCount,
                        Title = returnValue.Title
                    };
                }
                catch (HttpResponseException e)
                {
                    if (e.Response.StatusCode == HttpStatusCode.NotFound)
                    {
                        // A missing library keeps the Active state if it had it and otherwise
                        // becomes Removed. Its title is built from id and version, so library libA
                        // version 3 shows "libA/3".
                        return new IndicatorWithLibraryInfoDto
                        {
                            State = indicatorLibrary.State != IndicatorLibraryState.Active ? IndicatorLibraryState.Removed : indicatorLibrary.State,
                            Title = indicatorLibrary.LibraryId + "/" + indicatorLibrary.LibraryVersion
                        };
                    }
                    // Any other HTTP failure is rethrown, which faults Task.WhenAll and so the
                    // whole request.
                    throw;
                }
            });

            return await Task.WhenAll(infoTask);
        }

        [HttpGet]
        [Route("{libraryId}/{libraryVersion}/indicators")]
        public async Task<IEnumerable<IndicatorLibraryDto>> GetByLibrary(string libraryId, int libraryVersion)
        {
            return await indicatorLibraryApi.GetByLibrary(libraryId, libraryVersion);
        }

        /// <summary>
        /// Export is blocked with a forbidden error when the item is licensed. The check is made by
        /// library and item id, not by version.
        /// </summary>
        [HttpGet]
        [Route("{libraryId}/{libraryVersion}/items/{libraryItemId}/processedSpectrum/{spectrumFormat}")]
        public async Task<SpectrumDto> GetProcessedSpectrum(string libraryId, int libraryVersion, string libraryItemId, SpectrumFormat spectrumFormat)
        {
            var isLicensed = await licenseApi.IsLicensed(libraryId, libraryItemId);
            if (isLicensed)
            {
                throw ForbiddenException("The spectrum is licensed and can not be exported.");
            }

            return await libraryApi.GetProcessedSpectrum(libraryId, libraryVersion, libraryItemId, spectrumFormat);
        }
    }
}
