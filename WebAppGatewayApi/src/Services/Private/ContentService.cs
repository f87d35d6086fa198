/*
 * Fetches news, single items, videos and page fragments from a remote content API and maps each
 * returned record into a ContentItemDto. Every public method first calls GetContentApi, which
 * returns one shared RestEase client and rebuilds it when the configured server URL changes. The
 * raw dynamic records are then passed to ToContentItem. Header, footer and user guide use only the
 * first record, or an empty DTO when there is none.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using DorriNo.Common.Autofac;
using ConfigurationService.Client;
using RestEase;
using WebAppGatewayApi.Dto;

namespace WebAppGatewayApi.Services.Private
{
   [SingleInstance]
   internal class ContentService : IContentService
   {
      private readonly AppPropertiesBase appProperties;
      /// <summary>
      /// Guards contentApi and contentApiUrl together, because the single instance can be called
      /// concurrently and both fields must change as a pair.
      /// </summary>
      private readonly object contentApiLock = new object();
      /// <summary>
      /// Holds the URL the current client was built for, which is compared with the freshly read
      /// property to detect a change.
      /// </summary>
      private string contentApiUrl;
      private IContentApi contentApi;

      public ContentService(AppPropertiesBase appProperties)
      {
         this.appProperties = appProperties;
      }

      public async Task<IEnumerable<ContentItemDto>> GetNews()
      {
         var items = new List<ContentItemDto>();
         var posts = await GetContentApi().GetNews();

         // The first post leads the list with its content but no excerpt. The loop below then adds
         // every post, this one included, with neither.
         if (posts.Count > 0)
         {
            items.Add(ToContentItem(posts[0], false));
         }

         for (int i = 0; i < posts.Count; i++)
         {
            items.Add(ToContentItem(posts[i], false, false));
         }

         return items;
      }

      public async Task<ContentItemDto> GetItem(string id)
      {
         var item = await GetContentApi().GetItem(id);
         // A missing item yields null, whereas the single-fragment methods below return an empty
         // DTO instead.
         return item != null ? ToContentItem(item) : null;
      }

      public async Task<IEnumerable<ContentItemDto>> GetVideos()
      {
         var videoList = await GetContentApi().GetVideos();
         return ToContentItems(videoList);
      }

      public async Task<ContentItemDto> GetFooter()
      {
         var footerList = await GetContentApi().GetFooter();

         return footerList != null && footerList.Count > 0
            ? ToContentItem(footerList[0])
            : new ContentItemDto();

      }

      public async Task<ContentItemDto> GetHeader()
      {
         var content = await GetContentApi().GetHeader();

         return content != null && content.Count > 0
            ? ToContentItem(content[0])
            : new ContentItemDto();
      }

      public async Task<ContentItemDto> GetUserGuide()
      {
         var content = await GetContentApi().GetUserGuide();

         return content != null && content.Count > 0
            ? ToContentItem(content[0])
            : new ContentItemDto();
      }

      private IContentApi GetContentApi()
      {
         // The server URL property is read each time; a new client is built only when it changes.
         var url = appProperties.GetProperty(AppProperties.WpServerUrlProperty).StringValue();
         lock (contentApiLock)
         {
            if (contentApi == null || contentApiUrl != url)
            {
               contentApi = RestClient.For<IContentApi>(url);
               contentApiUrl = url;
            }
            return contentApi;
         }
      }

      /// <summary>
      /// Copies the id, GMT modified date and rendered title. Excerpt and content are copied only
      /// when their flags are set and are null otherwise, so (item, false, false) yields only id,
      /// date and title.
      /// </summary>
      private static ContentItemDto ToContentItem(dynamic item, bool includeExcerpt = true, bool includeContent = true)
      {
         var contentItem = new ContentItemDto();

         contentItem.Id = item.id;
         contentItem.Date = item.modified_gmt;
         contentItem.Title = item.title.rendered;
         contentItem.Excerpt = includeExcerpt ? item.excerpt.rendered : null;
         contentItem.Content = includeContent ? item.content.rendered : null;

         return contentItem;
      }

      private static IEnumerable<ContentItemDto> ToContentItems(dynamic itemList)
      {
         var items = new List<ContentItemDto>();

         // Count and the indexer are resolved at runtime through dynamic, and each item is mapped
         // with both excerpt and content.
         for (int i = 0; i < itemList.Count; i++)
         {
            items.Add(ToContentItem(itemList[i]));
         }

         return items;
      }
   }
}
