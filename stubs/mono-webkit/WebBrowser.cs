// Stand-in for the browser engine behind Mono's System.Windows.Forms.WebBrowser (the renderer Mono loads as the
// assembly "mono-webkit", class Mono.WebKit.WebBrowser, when MONO_BROWSER_ENGINE=webkit). No renderer is installed
// here, so this plain engine loads the GUI's local HTML pages, raises the navigation events Mono's control turns into
// Navigating / Navigated / DocumentCompleted, and shows each page plainly (PageView.cs) without a script engine.
// Only what Mono's WebBrowser control and the program call is implemented; the rest says it is not supported.
using System;
using System.Reflection;
using System.Windows.Forms;
using Mono.WebBrowser;
using Mono.WebBrowser.DOM;

namespace Mono.WebKit
{
	public class WebBrowser : IWebBrowser, INavigation
	{
		Control host;					// the WebBrowser control whose handle the engine was given
		PageView view;					// the page, drawn as a child control of that handle
		Document document;				// the page shown
		int navId;						// bumped by every navigation and by Stop
		int loads;						// pages loaded so far
		bool navigatingCancel;			// Cancel as the host's Navigating handlers left it
		readonly Timer refreshTimer = new Timer();
		string refreshTarget;
		bool offline;

		// Mono's control forgets its Document while a navigation starts (until LoadFinished); a real engine keeps the
		// shown page's document until the new page replaces it: the Navigating handlers may still call its scripts
		const BindingFlags Hidden = BindingFlags.Instance | BindingFlags.NonPublic;
		static readonly FieldInfo hostNavigating = typeof(System.Windows.Forms.WebBrowser).GetField("Navigating", Hidden);
		static readonly FieldInfo hostDocument = typeof(System.Windows.Forms.WebBrowser).GetField("document", Hidden);
		static readonly FieldInfo hostDocumentReady = typeof(WebBrowserBase).GetField("documentReady", Hidden);

		public WebBrowser()
		{
			refreshTimer.Tick += delegate { refreshTimer.Stop(); Go(refreshTarget, LoadFlags.AsMetaRefresh); };
		}

		internal static System.Exception Unsupported()
		{
			return new NotSupportedException("not part of the mono-webkit stand-in engine");
		}

		#region IWebBrowser
		public bool Load(IntPtr handle, int width, int height)
		{
			host = Control.FromHandle(handle);
			if (host == null)
				return false;
			view = new PageView(this);	// fills the control, whatever its size
			host.Controls.Add(view);
			return true;
		}

		// called by the control's Dispose, also from its finalizer: the page view, a child of the control, is
		// disposed with it (Dispose(true)) and must not be touched from the finalizer thread
		public void Shutdown()
		{
			refreshTimer.Stop();
			view = null;
		}

		public void FocusIn(FocusOption focus) { if (view != null) view.Focus(); }
		public void FocusOut() { }
		// the page view is a child of the control: it is shown and hidden with it
		public void Activate() { }
		public void Deactivate() { }

		public void Resize(int width, int height) { }	// the page view is docked to fill the control

		public void Render(byte[] data) { throw Unsupported(); }
		public void Render(string html) { throw Unsupported(); }
		public void Render(string html, string uri, string contentType) { throw Unsupported(); }
		public void ExecuteScript(string script) { throw Unsupported(); }

		public bool Initialized { get { return view != null; } }
		public IWindow Window { get { throw Unsupported(); } }
		public IDocument Document { get { return document; } }
		public bool Offline { get { return offline; } set { offline = value; } }
		public INavigation Navigation { get { return this; } }

#pragma warning disable 67	// events of the interface this engine never has a cause to raise
		public event NodeEventHandler KeyDown;
		public event NodeEventHandler KeyPress;
		public event NodeEventHandler KeyUp;
		public event NodeEventHandler MouseClick;
		public event NodeEventHandler MouseDoubleClick;
		public event NodeEventHandler MouseDown;
		public event NodeEventHandler MouseEnter;
		public event NodeEventHandler MouseLeave;
		public event NodeEventHandler MouseMove;
		public event NodeEventHandler MouseUp;
		public event CreateNewWindowEventHandler CreateNewWindow;
		public event AlertEventHandler Alert;
		public event ProgressChangedEventHandler ProgressChanged;
		public event StatusChangedEventHandler StatusChanged;
		public event SecurityChangedEventHandler SecurityChanged;
		public event ContextMenuEventHandler ContextMenuShown;
		public event NavigationRequestedEventHandler NavigationRequested;
#pragma warning restore 67
		public event EventHandler Focus;
		public event LoadStartedEventHandler LoadStarted;
		public event LoadCommitedEventHandler LoadCommited;
		public event LoadFinishedEventHandler LoadFinished;
		#endregion

		#region INavigation
		public void Go(string url)
		{
			Go(url, LoadFlags.None);
		}

		// Loads a page the way a browser does: Navigating (which may cancel it or start another navigation),
		// then the page, Navigated and DocumentCompleted. Synchronous: the page is there when Navigate returns.
		public void Go(string url, LoadFlags flags)
		{
			string uri = Resolve(url);
			int id = ++navId;
			int loadsBefore = loads;
			refreshTimer.Stop();

			LoadStartedEventArgs started = new LoadStartedEventArgs(uri, "");
			navigatingCancel = false;
			System.Windows.Forms.WebBrowser wb = host as System.Windows.Forms.WebBrowser;
			if (wb != null)
			{
				// Mono's control does not hand the Navigating Cancel back to the engine: read it from a
				// handler of our own, placed last so that it runs after the program's handlers
				wb.Navigating -= HostNavigating;
				wb.Navigating += HostNavigating;
				// and one placed first, that gives the control the shown page's document for the program's handlers
				WebBrowserNavigatingEventHandler first = HostNavigatingFirst;
				hostNavigating.SetValue(wb, Delegate.Combine(first, Delegate.Remove((Delegate)hostNavigating.GetValue(wb), first)));
			}
			if (LoadStarted != null)
				LoadStarted(this, started);

			if (id != navId || started.Cancel || navigatingCancel)
			{
				// cancelled, stopped or replaced by a navigation started meanwhile: the page shown stays
				if (loads == loadsBefore && document != null && LoadFinished != null)
					LoadFinished(this, new LoadFinishedEventArgs(document.Url));	// the control's Document is the shown page again
				return;
			}

			if (wb != null)
			{
				hostDocument.SetValue(wb, null);	// the new page comes: the control's Document is the shown page no more
				hostDocumentReady.SetValue(wb, false);
			}
			document = new Document(uri);
			loads++;
			if (LoadCommited != null)
				LoadCommited(this, new LoadCommitedEventArgs(uri));
			if (view != null)
				view.Show(document);
			if (LoadFinished != null)
				LoadFinished(this, new LoadFinishedEventArgs(uri));

			if (id == navId && document.RefreshTarget != null)
			{
				refreshTarget = document.RefreshTarget;
				refreshTimer.Interval = System.Math.Max(1, document.RefreshSeconds * 1000);
				refreshTimer.Start();
			}
		}

		// the page took the focus (a touch, the form's first focus): as a real engine does, the control is told and takes
		// it, so that keys typed in the page come to the control (its PreviewKeyDown, KeyDown...)
		internal void PageFocused()
		{
			if (Focus != null)
				Focus(this, EventArgs.Empty);
		}

		void HostNavigatingFirst(object sender, WebBrowserNavigatingEventArgs e)
		{
			if (document != null)
				hostDocumentReady.SetValue(host, true);
		}

		void HostNavigating(object sender, WebBrowserNavigatingEventArgs e)
		{
			navigatingCancel = e.Cancel;
		}

		public void Stop()
		{
			navId++;
			refreshTimer.Stop();
		}

		// Refresh reads the shown page again; like the program's own browser (IE) it raises no Navigating or
		// Navigated, only the LoadFinished that gives Mono's control its Document back
		public void Reload()
		{
			if (document == null)
				return;
			document = new Document(document.Url);
			if (view != null)
				view.Show(document);
			if (LoadFinished != null)
				LoadFinished(this, new LoadFinishedEventArgs(document.Url));
		}

		public void Reload(ReloadOption option)
		{
			Reload();
		}

		public bool CanGoBack { get { return false; } }		// no history is kept
		public bool CanGoForward { get { return false; } }
		public bool Back() { throw Unsupported(); }
		public bool Forward() { throw Unsupported(); }
		public void Home() { throw Unsupported(); }
		public void Go(int index) { throw Unsupported(); }
		public void Go(int index, bool relative) { throw Unsupported(); }
		public int HistoryCount { get { throw Unsupported(); } }
		#endregion

		// The address of a navigation: relative ones against the shown page; a file address keeps its parameters
		// after "%3F", as the program's browser (IE) reports a local page's "?" (form38LuceY2 looks for "%3F")
		internal string Resolve(string url)
		{
			if (string.IsNullOrEmpty(url))
				url = "about:blank";
			Uri uri;
			if (!Uri.TryCreate(url, UriKind.Absolute, out uri))
			{
				if (document == null || !new Uri(document.Url).IsFile)
					return url;
				uri = new Uri(new Uri(document.FilePath), url);
			}
			if (!uri.IsFile)
				return uri.AbsoluteUri;
			return new Uri(uri.LocalPath + uri.Query).AbsoluteUri;
		}
	}
}
