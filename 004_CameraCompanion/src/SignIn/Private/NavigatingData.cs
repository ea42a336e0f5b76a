/*
 * Carries the address a browser is about to open, together with a callback that cancels that
 * navigation.
 */
using System;

namespace CameraCompanion.SignIn.Private
{
	internal class NavigatingData
	{
		public NavigatingData(Uri uri, Action cancelNavigate)
		{
			Uri = uri;
			CancelNavigate = cancelNavigate;
		}

		public Uri Uri { get; }

		public Action CancelNavigate { get; }
	}
}
