/*
 * Attaches to the Chromium browser control and installs a resolved request handler. It turns the
 * handler's redirect and load-completed streams into bindable commands that run on the UI thread.
 * The Address property pushes each new Uri into the browser. Setup happens in Initialize, and
 * Uninitialize undoes it and also disposes the browser control itself.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Axis.Core.Logging;
using Axis.UI.Mvvm;
using Axis.UI.UIDispatcher;
using CefSharp;
using Common.DependencyInjection;

namespace CameraCompanion.SignIn.OpenId.Web.Private.Behavior
{
    internal class ChromiumWebBrowserBehavior : BehaviorBase<CefSharp.Wpf.ChromiumWebBrowser>
    {
        public static readonly DependencyProperty AddressProperty = DependencyProperty.Register("Address", typeof(Uri), typeof(ChromiumWebBrowserBehavior),
                                                                                                new PropertyMetadata(OnAddressChanged));

        public static readonly DependencyProperty RedirectCommandProperty = DependencyProperty.Register("RedirectCommand", typeof(ICommand), typeof(ChromiumWebBrowserBehavior));
        public static readonly DependencyProperty LoadCompletedCommandProperty = DependencyProperty.Register("LoadCompletedCommand", typeof(ICommand), typeof(ChromiumWebBrowserBehavior));

        private readonly ICustomRequestHandler requesthandler;
        private readonly IDispatcherService dispatcherService;

        private IDisposable redirectSubscription;
        private IDisposable loadCompletedSubscription;

        public ChromiumWebBrowserBehavior()
        {
            // Both services are resolved through the service resolver because the constructor
            // takes no arguments.
            requesthandler = ServiceResolver.Resolve<ICustomRequestHandler>();
            dispatcherService = ServiceResolver.Resolve<IDispatcherService>();
        }

        public Uri Address
        {
            get => (Uri)GetValue(AddressProperty);
            set => SetValue(AddressProperty, value);
        }

        public ICommand RedirectCommand
        {
            get => (ICommand)GetValue(RedirectCommandProperty);
            set => SetValue(RedirectCommandProperty, value);
        }

        public ICommand LoadCompletedCommand
        {
            get => (ICommand)GetValue(LoadCompletedCommandProperty);
            set => SetValue(LoadCompletedCommandProperty, value);
        }

        protected override void Initialize()
        {
            // The handler is installed on the browser before subscribing. The subscriptions are
            // kept in fields so Uninitialize can end them.
            AssociatedObject.RequestHandler = requesthandler;
            redirectSubscription = requesthandler.Redirect.Subscribe(HandleRedirect);
            loadCompletedSubscription = requesthandler.LoadCompleted.Subscribe(HandleLoadCompleted);
        }

        protected override void Uninitialize()
        {
            // The subscriptions are ended before the browser is disposed, so no further callbacks
            // reach this behavior.
            redirectSubscription.Dispose();
            loadCompletedSubscription.Dispose();
            AssociatedObject.Dispose();
        }

        private void HandleRedirect(RedirectData redirectData)
        {
            // Handler events come from browser callbacks; BeginDispatchOnUIThread queues the
            // command so the view model and its bindings are touched only on the UI thread.
            dispatcherService.BeginDispatchOnUIThread(() =>
            {
                // If no command is bound, the event is dropped.
                RedirectCommand?.Execute(redirectData);
            });
        }

        private void HandleLoadCompleted(LoadCompletedData loadCompletedData)
        {
            dispatcherService.BeginDispatchOnUIThread(() =>
            {
                // Focus moves into the page only on success, so keyboard input reaches the loaded
                // login form.
                if (loadCompletedData.Status == UrlRequestStatus.Success)
                {
                    AssociatedObject?.WebBrowser?.Focus();
                }

                LoadCompletedCommand?.Execute(loadCompletedData);
            });
        }

        private static void OnAddressChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // Every change is logged, including a change to null.
            Log.Info("Address changed to: {0}", e.NewValue);

            // Non-Uri values, including null, leave the browser address unchanged. AbsoluteUri
            // supplies the string form that the browser's Address takes.
            if (e.NewValue is Uri uri)
            {
                ((ChromiumWebBrowserBehavior)sender).AssociatedObject.Address = uri.AbsoluteUri;
            }
        }
    }
}
