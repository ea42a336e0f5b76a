/*
 * Acts as an MSHTML document event sink that lets every page event pass through except the context
 * menu. For the handlers that return bool, the return value tells MSHTML whether to carry on with
 * its default action. The void handlers ignore their event, and every bool handler returns true
 * except oncontextmenu.
 */
using mshtml;

namespace CameraCompanion.SignIn.Private
{
	internal class HtmlEventHandler : HTMLDocumentEvents2
	{
		#region Implementation of HTMLDocumentEvents2

		/// <summary>
		/// Returning false cancels the default action, so the browser's own right-click menu never
		/// opens over the hosted page.
		/// </summary>
		public bool oncontextmenu(IHTMLEventObj e)
		{
			return false;
		}

		public void onafterupdate(IHTMLEventObj e)
		{
		}

		public bool onbeforeactivate(IHTMLEventObj e)
		{
			// Returning true keeps MSHTML's default handling, so elements can be activated as
			// usual.
			return true;
		}

		public bool onbeforedeactivate(IHTMLEventObj e)
		{
			return true;
		}

		public void onbeforeeditfocus(IHTMLEventObj e)
		{
		}

		public bool onbeforeupdate(IHTMLEventObj e)
		{
			return true;
		}

		public void oncellchange(IHTMLEventObj e)
		{
		}

		public bool onclick(IHTMLEventObj e)
		{
			// Clicks must return true here, or links and buttons in the page would stop
			// responding.
			return true;
		}

		public bool oncontrolselect(IHTMLEventObj e)
		{
			return true;
		}

		public void ondataavailable(IHTMLEventObj e)
		{
		}

		public void ondatasetchanged(IHTMLEventObj e)
		{
		}

		public void ondatasetcomplete(IHTMLEventObj e)
		{
		}

		public bool ondblclick(IHTMLEventObj e)
		{
			return true;
		}

		public void ondeactivate(IHTMLEventObj e)
		{
		}

		public bool ondragstart(IHTMLEventObj e)
		{
			return true;
		}

		public bool onerrorupdate(IHTMLEventObj e)
		{
			return true;
		}

		public void onfocusin(IHTMLEventObj e)
		{
		}

		public void onfocusout(IHTMLEventObj e)
		{
		}

		public bool onhelp(IHTMLEventObj e)
		{
			return true;
		}

		public void onkeydown(IHTMLEventObj e)
		{
		}

		/// <summary>
		/// A false return would swallow the keystroke, so typing into the page's fields depends on
		/// this returning true.
		/// </summary>
		public bool onkeypress(IHTMLEventObj e)
		{
			return true;
		}

		public void onkeyup(IHTMLEventObj e)
		{
		}

		public void onmousedown(IHTMLEventObj e)
		{
		}

		public void onmousemove(IHTMLEventObj e)
		{
		}

		public void onmouseout(IHTMLEventObj e)
		{
		}

		public void onmouseover(IHTMLEventObj e)
		{
		}

		public void onmouseup(IHTMLEventObj e)
		{
		}

		public bool onmousewheel(IHTMLEventObj e)
		{
			return true;
		}

		public void onpropertychange(IHTMLEventObj e)
		{
		}

		public void onreadystatechange(IHTMLEventObj e)
		{
		}

		public void onrowenter(IHTMLEventObj e)
		{
		}

		public bool onrowexit(IHTMLEventObj e)
		{
			return true;
		}

		public void onrowsdelete(IHTMLEventObj e)
		{
		}

		public void onrowsinserted(IHTMLEventObj e)
		{
		}

		public void onselectionchange(IHTMLEventObj e)
		{
		}

		public bool onselectstart(IHTMLEventObj e)
		{
			return true;
		}

		public bool onstop(IHTMLEventObj e)
		{
			return true;
		}

		/// <summary>
		/// It is written with the fully qualified event type and a different parameter name, but
		/// like the other void handlers it ignores the event.
		/// </summary>
		public void onactivate(mshtml.IHTMLEventObj pEvtObj)
		{
		}

		#endregion
	}
}
