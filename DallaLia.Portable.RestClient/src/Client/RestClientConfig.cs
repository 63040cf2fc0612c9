/*
 * Holds process-wide request defaults as mutable static properties: accept headers, authorization,
 * default server URL, initial headers, body encoding, content type, serializer and timeout. The
 * static constructor fills them before first use, with an Accept of application/json, UTF-8,
 * application/json content, Json.NET serialization and a 30-second timeout. Every setter is public
 * and static, so a change affects all later readers in the process.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Net.Http.Headers;
using System.Text;
using DallaLia.Portable.RestClient.Constants;
using Newtonsoft.Json;

namespace DallaLia.Portable.RestClient.Client
{
    public static class RestClientConfig
    {
        #region Constructor

        /// <summary>
        /// The collections start empty except Accept. Adding to a collection keeps the defaults,
        /// while assigning a new collection replaces them entirely.
        /// </summary>
        static RestClientConfig()
        {
            AcceptHeaders = new Collection<MediaTypeWithQualityHeaderValue>();
            AcceptCharsetHeaders = new Collection<StringWithQualityHeaderValue>();
            AcceptEncodingHeaders = new Collection<StringWithQualityHeaderValue>();
            AcceptLanguageHeaders = new Collection<StringWithQualityHeaderValue>();

            AcceptHeaders.Add(new MediaTypeWithQualityHeaderValue(HttpContentTypes.ApplicationJson));

            InitialRequestHeaders = new Collection<KeyValuePair<string, string>>();

            Encoding = System.Text.Encoding.UTF8;
            ContentType = HttpContentTypes.ApplicationJson;
            Serializer = JsonConvert.SerializeObject;

            RequestTimeout = TimeSpan.FromSeconds(30);
        }

        #endregion

        #region Public Properties

        public static ICollection<MediaTypeWithQualityHeaderValue> AcceptHeaders { get; set; }

        public static ICollection<StringWithQualityHeaderValue> AcceptCharsetHeaders { get; set; }

        public static ICollection<StringWithQualityHeaderValue> AcceptEncodingHeaders { get; set; }

        public static ICollection<StringWithQualityHeaderValue> AcceptLanguageHeaders { get; set; }

        /// <summary>
        /// Left null by the static constructor, as is DefaultServerUrl, until a caller assigns it.
        /// </summary>
        public static AuthenticationHeaderValue Authorization { get; set; }

        public static string DefaultServerUrl { get; set; }

        public static string UrlValidationRegex { get; set; } =
            "^(http(s)?:\\/\\/)?[0-9a-zA-Z]([-.\\w]*[0-9a-zA-Z])?(:[0-9]*)*(\\/?)([a-zA-Z0-9\\-\u200C\u200B\\.\\?\\,\\'\\/\\\\\\+&amp;%\\$#_]*)?$";

        public static ICollection<KeyValuePair<string, string>> InitialRequestHeaders { get; set; }

        public static Encoding Encoding { get; set; }

        public static string ContentType { get; set; }

        public static Func<object, string> Serializer { get; set; }

        public static TimeSpan RequestTimeout { get; set; }

        #endregion
    }
}
