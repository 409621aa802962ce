/*
 * Plain data holders for an RSS channel and its entries, plus the delegate signature used to
 * report reader errors. All fields are public strings except Items, of type RssItems.
 */
using System;
using System.Windows.Forms;

namespace galneTra
{
    public delegate void RssReaderErrorEventHandler(object sender, RssReaderErrorEventArgs e);

    [Serializable]
    public struct RssFeed
    {
        public string Title;
        public string Description;
        public string Link;
        public string Language;
        public string Copyright;
        public string Webmaster;
        /// <summary>
        /// Dates are kept as unparsed strings.
        /// </summary>
        public string PubDate;
        public string LastBuildDate;
        public string Category;
        public string Generator;
        public string Ttl;
        public string Rating;
        public string Skiphours;
        public string Skipdays;
        public string ManagingEditor;
        public RssItems Items;
        public string ErrorMessage;
    }

    [Serializable]
    public struct RssItem
    {
        public string Title;
        public string Description;
        public string Link;
        public string Author;
        public string Comments;
        public string Pubdate;
        public string Guid;
    }
}
