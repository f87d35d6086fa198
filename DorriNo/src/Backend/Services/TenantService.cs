/*
 * Exposes the single local tenant from settings through the tenant API. Each lookup compares the
 * requested id with the local tenant id. On a match it returns the tenant, a reduced info object
 * or its level; other ids get null or the Limited level. Balances are always zero.
 */
using System;
using TenantService.Client;
using System.Threading.Tasks;
using TenantService.Dto;
using System.Collections.Generic;
using DorriNo.Common;

namespace DorriNo.StandaloneApp.Backend.Services
{
    public class TenantService : ITenantApi
    {
        private ISettings settings;

        public TenantService(ISettings settings)
        {
            this.settings = settings;
        }

        private TenantInfoDto TenantDto2TenantInfoDto(TenantDto tenantDto)
        {
            return new TenantInfoDto
            {
                Id = tenantDto.Id,
                Level = tenantDto.Level,
                Name = tenantDto.Name
            };
        }

        public Task<TenantDto> GetTenant(String tenant)
        {
            // Each read of settings.Tenant builds a new object, so every call returns a fresh one.
            if (tenant == settings.Tenant.Id)
            {
                return Task.FromResult(settings.Tenant);
            }
            else
            {
                return Task.FromResult<TenantDto>(null);
            }
        }

        public Task<TenantInfoDto> GetTenantInfo(String tenant)
        {
            if (tenant == settings.Tenant.Id)
            {
                return Task.FromResult(TenantDto2TenantInfoDto(this.settings.Tenant));
            }
            else
            {
                return Task.FromResult<TenantInfoDto>(null);
            }
        }

        public Task<TenantLevel> GetTenantLevel(String tenant)
        {
            if (tenant == settings.Tenant.Id)
            {
                return Task.FromResult(this.settings.Tenant.Level);
            }
            else
            {
                // Unknown or null tenants get Limited instead of an error.
                return Task.FromResult(TenantLevel.Limited);
            }
        }

        public Task<BalanceDto> GetTenantBalance(String tenantId)
        {
            // The tenant id plays no part; every tenant reports a balance of 0.
            return Task.FromResult(new BalanceDto
            {
                Balance = 0
            });
        }

        public Task AddTenant(TenantDto tenant) { throw new NotImplementedException(); }
        public Task UpdateTenant(String tenant, TenantDto tenantData) { throw new NotImplementedException(); }

        Task<IEnumerable<TenantDto>> ITenantApi.GetTenants() { throw new NotImplementedException(); }
        Task<IEnumerable<string>> ITenantApi.GetTenantIds() { throw new NotImplementedException(); }
        Task<IEnumerable<TenantInfoDto>> ITenantApi.GetTenantInfos() { throw new NotImplementedException(); }
    }
}
