// Stand-in for the browser engine's document (Mono.WebBrowser.DOM.IDocument of the "mono-webkit" engine, see
// WebBrowser.cs): one loaded page, read plainly from its file: title, text, links and buttons (an href, or an onclick
// that sets the location), a meta refresh, and the names of the functions its scripts define. Calls of those
// functions from the program (HtmlDocument.InvokeScript) are shown on the page as the GUI's function shows them,
// without a script engine.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text.RegularExpressions;
using Mono.WebBrowser.DOM;

namespace Mono.WebKit
{
	internal class Document : IDocument
	{
		internal class Item
		{
			public string Text;
			public string Target;	// null: plain text
		}

		const RegexOptions RX = RegexOptions.IgnoreCase | RegexOptions.Singleline;

		// How the GUI's entry points (pageMenu.js) show what the program hands them ({0}, {1}: the arguments); the
		// message handlers (UserMessageHandler_*) take (visible, text): "0" hides the message. The sugar level is
		// not shown: it goes into the links' Sugar parameter (TargetOf).
		static readonly Dictionary<string, string> shows = new Dictionary<string, string> {
			{ "calvivel_CreditUpdate", "Credit: {0}" },
			{ "calvivel_BestSellerUpdate", "Best seller: {0}" },
			{ "calvivel_SugarBarChange", null },
			{ "UserMessageHandler_bigMsg", "{1}" },
			{ "UserMessageHandler_noRest", "{1}" },
		};

		readonly string url;
		internal readonly string FilePath = "";	// the page's file, without the parameters
		string title = "";
		string scripts = "";
		internal readonly List<Item> Items = new List<Item>();
		internal readonly List<string[]> Shown = new List<string[]>();	// { function, text } in call order
		internal string RefreshTarget;
		internal int RefreshSeconds;
		string sugar;
		internal event EventHandler Changed;

		internal Document(string url)
		{
			this.url = url;
			Uri uri = new Uri(url);
			if (!uri.IsFile)
				return;		// about:blank; no network here
			FilePath = uri.LocalPath;
			int q = FilePath.IndexOf('?');
			if (q >= 0)
				FilePath = FilePath.Substring(0, q);
			if (!File.Exists(FilePath))
			{
				Items.Add(new Item { Text = "The page cannot be shown: " + FilePath });
				return;
			}
			Parse(File.ReadAllText(FilePath));
		}

		/// <summary>
		/// A real engine builds a DOM tree and runs the page's scripts; this stub only pulls the
		/// title, text lines, links, a meta refresh and the script source out with regular
		/// expressions, so markup its patterns miss is shown as plain text or dropped.
		/// </summary>
		void Parse(string html)
		{
			html = Regex.Replace(html, "<!--.*?-->", "", RX);
			Match m = Regex.Match(html, @"<title[^>]*>(.*?)</title", RX);
			if (m.Success)
				title = Text(m.Groups[1].Value);
			foreach (Match s in Regex.Matches(html, @"<script\b([^>]*)>(.*?)</script\s*>", RX))
			{
				scripts += s.Groups[2].Value;
				string src = Attr(s.Groups[1].Value, "src");
				if (src != null)
				{
					string path = Path.Combine(Path.GetDirectoryName(FilePath), src);
					if (File.Exists(path))
						scripts += File.ReadAllText(path);
				}
			}
			m = Regex.Match(html, @"<meta\b[^>]*http-equiv\s*=\s*[""']?refresh[^>]*>", RX);
			if (m.Success)
			{
				Match c = Regex.Match(Attr(m.Value, "content") ?? "", @"^\s*(\d+)\s*(?:[;,]\s*url\s*=\s*(.*?)\s*)?$", RX);
				if (c.Success)
				{
					RefreshSeconds = int.Parse(c.Groups[1].Value);
					RefreshTarget = c.Groups[2].Success ? c.Groups[2].Value.Trim('\'', '"') : url;
				}
			}

			string body = Regex.Replace(html, @"<head\b.*?</head\s*>|<script\b.*?</script\s*>|<style\b.*?</style\s*>", "", RX);
			int pos = 0;
			foreach (Match a in Regex.Matches(body, @"<(?!link\b|base\b)(\w+)([^>]*\b(?:href|onclick)\s*=[^>]*)>", RX))
			{
				if (a.Index < pos)
					continue;	// inside the previous link
				AddText(body.Substring(pos, a.Index - pos));
				string tag = a.Groups[1].Value, attrs = a.Groups[2].Value;
				string label;
				pos = a.Index + a.Length;
				int end = body.IndexOf("</" + tag, pos, StringComparison.OrdinalIgnoreCase);
				if (Regex.IsMatch(tag, "^(input|img|area)$", RX) || end < 0)
					label = Attr(attrs, "value") ?? Attr(attrs, "alt") ?? Attr(attrs, "title") ?? "";
				else
				{
					string inner = body.Substring(pos, end - pos);
					label = Text(inner);
					if (label == "")
						label = Attr(inner, "alt") ?? Attr(inner, "title") ?? "";
					pos = body.IndexOf('>', end) < 0 ? body.Length : body.IndexOf('>', end) + 1;
				}
				string target = Target(Attr(attrs, "href"), false) ?? Target(Attr(attrs, "onclick"), true);
				if (target == null)
					AddText(label);
				else
					Items.Add(new Item { Text = label != "" ? label : target, Target = target });
			}
			AddText(body.Substring(pos));
		}

		// a link's address: a plain href, or the location a script sets ("location.href='x'", "location.replace('x')")
		static string Target(string value, bool script)
		{
			if (value == null)
				return null;
			value = WebUtility.HtmlDecode(value).Trim();
			if (value.StartsWith("javascript:", StringComparison.OrdinalIgnoreCase))
				script = true;
			if (!script)
				return value == "" || value.StartsWith("#") ? null : value;
			Match m = Regex.Match(value, @"location(?:\.href)?\s*(?:=|\.replace\s*\(|\.assign\s*\()\s*(['""])(.*?)\1", RX);
			return m.Success ? m.Groups[2].Value : null;	// other script: nothing to follow
		}

		void AddText(string html)
		{
			html = Regex.Replace(html, @"<(br|p|div|h\d|li|tr|table)\b[^>]*>|</(p|div|h\d|li|tr|table)\s*>", "\n", RX);
			foreach (string line in html.Split('\n'))
			{
				string t = Text(line);
				if (t != "")
					Items.Add(new Item { Text = t });
			}
		}

		static string Text(string html)
		{
			string t = WebUtility.HtmlDecode(Regex.Replace(html, "<[^>]*>", " "));
			return Regex.Replace(t, @"\s+", " ").Trim();
		}

		static string Attr(string tag, string name)
		{
			Match m = Regex.Match(tag, @"\b" + name + @"\s*=\s*(?:""([^""]*)""|'([^']*)'|([^\s>]+))", RX);
			if (!m.Success)
				return null;
			return m.Groups[1].Success ? m.Groups[1].Value : m.Groups[2].Success ? m.Groups[2].Value : m.Groups[3].Value;
		}

		// where a link goes now: the sugar level the program last handed to the page goes in its Sugar parameter,
		// as the GUI's page puts it there
		internal string TargetOf(Item item)
		{
			if (sugar == null)
				return item.Target;
			return Regex.Replace(item.Target, @"(?<=[?&]Sugar=)[-+]?\d*", sugar);
		}

		// Mono's HtmlDocument.InvokeScript(name, args) hands over "eval ('name("a","b")');"
		public string InvokeScript(string script)
		{
			// Unlike a real engine, no script runs here: the function name is only looked up in
			// the page's script source, and the call is recorded in Shown as text. Null comes back
			// for every call, and a call in any other form throws NotSupportedException.
			Match m = Regex.Match(script, @"^\s*eval\s*\(\s*'\s*([\w$]+)\s*\((.*)\)\s*'\s*\)\s*;?\s*$", RX);
			if (!m.Success)
				throw WebBrowser.Unsupported();
			string name = m.Groups[1].Value;
			if (!Regex.IsMatch(scripts, @"function\s+" + name + @"\s*\(|\b" + name + @"\s*=\s*function\b"))
				return null;	// the page has no such function: a script error, which the program's browser suppresses
			List<string> args = new List<string>();
			foreach (Match a in Regex.Matches(m.Groups[2].Value, @"\s*(?:""([^""]*)""|([^,]*))\s*(?:,|$)"))
				if (a.Length > 0)
					args.Add(a.Groups[1].Success ? a.Groups[1].Value : a.Groups[2].Value.Trim());

			string show, text;
			if (shows.TryGetValue(name, out show))
				text = show == null ? null : string.Format(show, args.ToArray());
			else
				text = name + "(" + string.Join(", ", args.ToArray()) + ")";
			if (name == "calvivel_SugarBarChange")
				sugar = args[0];
			Shown.RemoveAll(s => s[0] == name);
			if (text != null && !(name.StartsWith("UserMessageHandler_") && args[0] == "0"))
				Shown.Add(new string[] { name, text });
			if (Changed != null)
				Changed(this, EventArgs.Empty);
			return null;	// the GUI's functions return nothing
		}

		#region IDocument
		public string Url { get { return url; } }
		/// <summary>
		/// A real document sets the page's title through this setter; this stub throws
		/// NotSupportedException instead.
		/// </summary>
		public string Title { get { return title; } set { throw WebBrowser.Unsupported(); } }
		public bool Equals(IDocument obj) { return ReferenceEquals(this, obj); }

		/// <summary>
		/// A real document answers each member in this block; here using any of them throws
		/// NotSupportedException, so only Url, Title, Equals and Type can be read.
		/// </summary>
		public IElement Active { get { throw WebBrowser.Unsupported(); } }
		public string ActiveLinkColor { get { throw WebBrowser.Unsupported(); } set { throw WebBrowser.Unsupported(); } }
		public IElementCollection Anchors { get { throw WebBrowser.Unsupported(); } }
		public IElementCollection Applets { get { throw WebBrowser.Unsupported(); } }
		public string Background { get { throw WebBrowser.Unsupported(); } set { throw WebBrowser.Unsupported(); } }
		public string BackColor { get { throw WebBrowser.Unsupported(); } set { throw WebBrowser.Unsupported(); } }
		public IElement Body { get { throw WebBrowser.Unsupported(); } }
		public string Charset { get { throw WebBrowser.Unsupported(); } set { throw WebBrowser.Unsupported(); } }
		public string Cookie { get { throw WebBrowser.Unsupported(); } set { throw WebBrowser.Unsupported(); } }
		public IElement DocumentElement { get { throw WebBrowser.Unsupported(); } }
		public IDocumentType DocType { get { throw WebBrowser.Unsupported(); } }
		public string Domain { get { throw WebBrowser.Unsupported(); } }
		public string ForeColor { get { throw WebBrowser.Unsupported(); } set { throw WebBrowser.Unsupported(); } }
		public IElementCollection Forms { get { throw WebBrowser.Unsupported(); } }
		public IElementCollection Images { get { throw WebBrowser.Unsupported(); } }
		public IDOMImplementation Implementation { get { throw WebBrowser.Unsupported(); } }
		public string LinkColor { get { throw WebBrowser.Unsupported(); } set { throw WebBrowser.Unsupported(); } }
		public IElementCollection Links { get { throw WebBrowser.Unsupported(); } }
		public IStylesheetList Stylesheets { get { throw WebBrowser.Unsupported(); } }
		public string VisitedLinkColor { get { throw WebBrowser.Unsupported(); } set { throw WebBrowser.Unsupported(); } }
		public IWindow Window { get { throw WebBrowser.Unsupported(); } }
		public IElement CreateElement(string tagName) { throw WebBrowser.Unsupported(); }
		public IAttribute CreateAttribute(string name) { throw WebBrowser.Unsupported(); }
		public IElement GetElementById(string id) { throw WebBrowser.Unsupported(); }
		public IElement GetElement(int x, int y) { throw WebBrowser.Unsupported(); }
		public IElementCollection GetElementsByTagName(string id) { throw WebBrowser.Unsupported(); }
		public void Write(string text) { throw WebBrowser.Unsupported(); }
		#endregion

		#region INode
		public IntPtr AccessibleObject { get { throw WebBrowser.Unsupported(); } }
		public IAttributeCollection Attributes { get { throw WebBrowser.Unsupported(); } }
		public INodeList ChildNodes { get { throw WebBrowser.Unsupported(); } }
		public INode FirstChild { get { throw WebBrowser.Unsupported(); } }
		public INode LastChild { get { throw WebBrowser.Unsupported(); } }
		public string LocalName { get { throw WebBrowser.Unsupported(); } }
		public INode Next { get { throw WebBrowser.Unsupported(); } }
		public IDocument Owner { get { throw WebBrowser.Unsupported(); } }
		public INode Parent { get { throw WebBrowser.Unsupported(); } }
		public INode Previous { get { throw WebBrowser.Unsupported(); } }
		public NodeType Type { get { return NodeType.Document; } }
		public string Value { get { throw WebBrowser.Unsupported(); } set { throw WebBrowser.Unsupported(); } }
		public INode InsertBefore(INode newChild, INode refChild) { throw WebBrowser.Unsupported(); }
		public INode ReplaceChild(INode newChild, INode oldChild) { throw WebBrowser.Unsupported(); }
		public INode RemoveChild(INode child) { throw WebBrowser.Unsupported(); }
		public INode AppendChild(INode child) { throw WebBrowser.Unsupported(); }
		public void FireEvent(string eventName) { throw WebBrowser.Unsupported(); }
		public void AttachEventHandler(string eventName, EventHandler handler) { throw WebBrowser.Unsupported(); }
		public void DetachEventHandler(string eventName, EventHandler handler) { throw WebBrowser.Unsupported(); }
		public void AttachEventHandler(string eventName, Delegate handler) { throw WebBrowser.Unsupported(); }
		public void DetachEventHandler(string eventName, Delegate handler) { throw WebBrowser.Unsupported(); }
#pragma warning disable 67	// a page without a script engine raises no DOM events
		public event NodeEventHandler Click;
		public event NodeEventHandler DoubleClick;
		public event NodeEventHandler KeyDown;
		public event NodeEventHandler KeyPress;
		public event NodeEventHandler KeyUp;
		public event NodeEventHandler MouseDown;
		public event NodeEventHandler MouseEnter;
		public event NodeEventHandler MouseLeave;
		public event NodeEventHandler MouseMove;
		public event NodeEventHandler MouseOver;
		public event NodeEventHandler MouseUp;
		public event NodeEventHandler OnFocus;
		public event NodeEventHandler OnBlur;
		public event EventHandler LoadStopped;
#pragma warning restore 67
		#endregion
	}
}
