/*
 * Static resolvers for the mapper configuration that reshape values between data and DTO types.
 * They strip HTML to plain text, expand a library item's substance data into one DTO per language,
 * wrap a single mapped language-specific record in a one-element array for DTO-to-data maps, and
 * pick the substance data in the default language. Nested conversions go through the static
 * Mapper, so those maps must already be configured.
 */
using AutoMapper;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Http;
using Data = MeasurementService.Db.Data;
using Dto = MeasurementService.Dto;


namespace MeasurementService
{
    public partial class MapperConfig
    {
        static object HtmlAsText(string text)
        {
            // Null passes through as null rather than becoming an empty string.
            if (text == null)
            {
                return null;
            }
            // Tags are stripped before decoding, so encoded markup such as "&lt;b&gt;" stays as
            // visible text.
            text = Regex.Replace(text, @"<.*?>", String.Empty);
            return WebUtility.HtmlDecode(text);
        }

        static object SubstanceDataResolver(Data.LibraryItem libraryItem, object c)
        {
            var sd = libraryItem.SubstanceData;

            // Language-neutral fields come from SubstanceData and are repeated in every
            // per-language DTO. The Select is deferred and runs when the result is enumerated.
            return libraryItem.SubstanceLanguageSpecificData
                .Select(lsd => new Dto.SubstanceDataDto()
                {
                    CasList = sd.CasList.ToList(),
                    CustomData = Mapper.Map<Dto.SubstanceCustomDataDto>(lsd.CustomData),
                    DataTypes = Mapper.Map<IList<Dto.SubstanceInformationType>>(sd.DataTypes),
                    GhsData = Mapper.Map<Dto.SubstanceGhsDataDto>(lsd.GhsData),
                    Language = lsd.Language,
                    Name = lsd.Name,
                    Notes = lsd.Notes,
                    ReferenceUriList = lsd.ReferenceUriList.ToList(),
                    RegulatoryType = sd.RegulatoryType,
                    SynonymList = lsd.SynonymList.ToList()
                }
            );
        }

        static object ResolveLibraryLanguageSpecificData(Dto.LibraryBaseDto libraryDto, object c)
        {
            // Only one language-specific record is produced, mapped from the whole DTO.
            return new Data.LibraryLanguageSpecificData[] { Mapper.Map<Data.LibraryLanguageSpecificData>(libraryDto) };
        }

        static object ResolveSubstanceLanguageSpecificData(Dto.LibraryItemDto libraryItemDto, object c)
        {
            return new Data.SubstanceLanguageSpecificData[] { Mapper.Map<Data.SubstanceLanguageSpecificData>(libraryItemDto.SubstanceData) };
        }

        static Dto.SubstanceDataDto GetSubstanceData(Dto.FactoryLibraryItemDto item)
        {
            // Booleans sort false before true, so descending puts default-language entries first.
            // The stable sort keeps the original order among equals. With no match, the first item
            // is returned; an empty list gives null.
            return item.SubstanceData
                .OrderByDescending(sd => sd.Language == item.DefaultLanguage)
                .FirstOrDefault();
        }

    }
}
