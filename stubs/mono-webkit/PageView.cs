// Stand-in for the browser engine's rendering (the "mono-webkit" engine, see WebBrowser.cs): the page shown plainly in
// a child control of the WebBrowser: its title, what the program last handed to its functions (credit, messages...),
// its text, and its links and buttons as buttons; a click on one navigates to its target. A touch on the page gives it
// the focus, which the engine hands to the WebBrowser control (WebBrowser.PageFocused): keys typed in the page go there.
using System;
using System.Drawing;
using System.Windows.Forms;
using Mono.WebBrowser.DOM;

namespace Mono.WebKit
{
	internal class PageView : Panel
	{
		readonly WebBrowser engine;
		readonly FlowLayoutPanel flow = new FlowLayoutPanel();
		Document document;

		internal PageView(WebBrowser engine)
		{
			this.engine = engine;
			Dock = DockStyle.Fill;
			BackColor = Color.White;
			AutoScroll = true;
			flow.FlowDirection = FlowDirection.TopDown;
			flow.WrapContents = false;
			flow.AutoSize = true;
			flow.Padding = new Padding(20);
			Controls.Add(flow);
			MouseDown += Touched;	// a touch anywhere in the page gives the page the focus
			flow.MouseDown += Touched;
		}

		internal void Show(Document doc)
		{
			if (document != null)
				document.Changed -= OnChanged;
			document = doc;
			document.Changed += OnChanged;
			Draw();
		}

		void OnChanged(object sender, EventArgs e)
		{
			Draw();
		}

		void Draw()
		{
			flow.SuspendLayout();
			Control[] old = new Control[flow.Controls.Count];
			flow.Controls.CopyTo(old, 0);
			flow.Controls.Clear();
			foreach (Control c in old)
				c.Dispose();
			if (document.Title != "")
				AddLabel(document.Title, new Font(Font.FontFamily, 18f, FontStyle.Bold), Color.Black);
			foreach (string[] shown in document.Shown)
				AddLabel(shown[1], new Font(Font.FontFamily, 14f, FontStyle.Bold), Color.DarkBlue);
			foreach (Document.Item item in document.Items)
			{
				if (item.Target == null)
				{
					AddLabel(item.Text, new Font(Font.FontFamily, 12f), Color.Black);
					continue;
				}
				Button b = new Button();
				b.Text = item.Text;
				b.Font = new Font(Font.FontFamily, 14f);
				b.AutoSize = true;
				b.MinimumSize = new Size(240, 50);
				Document.Item target = item;
				b.Click += delegate { engine.Go(document.TargetOf(target), LoadFlags.AsLinkClick); };
				b.GotFocus += delegate { engine.PageFocused(); };	// as a touch on the page does
				flow.Controls.Add(b);
			}
			flow.ResumeLayout();
		}

		void Touched(object sender, MouseEventArgs e)
		{
			engine.PageFocused();
		}

		void AddLabel(string text, Font font, Color color)
		{
			Label l = new Label();
			l.MouseDown += Touched;
			l.Text = text;
			l.Font = font;
			l.ForeColor = color;
			l.AutoSize = true;
			l.MaximumSize = new Size(System.Math.Max(100, Width - 60), 0);
			flow.Controls.Add(l);
		}
	}
}
