// Stand-in for the maker's Axis.UI polygon overlay control: an include polygon and an optional
// exclude polygon drawn over the video, whose points the user moves, adds and removes.
namespace Axis.UI.Controls.PolygonOverlay
{
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Input;
    using Axis.UI.Mvvm;

    public interface IPolygonOverlayControlViewModel : IViewModelBase
    {
        event EventHandler ReachedMaxPointLimit;

        event EventHandler ReachedMinPointLimit;

        IEnumerable<Point> IncludePolygon { get; }

        IEnumerable<Point> ExcludePolygon { get; }

        bool IsExcludePolygonVisible { get; set; }

        ICommand RemoveSelectedPointCommand { get; }

        void InitializePolygons(IEnumerable<Point> includePolygon, IEnumerable<Point> excludePolygon);
    }
}
