// Stand-in for the maker's Axis.UI polygon overlay control: keeps the two polygons; a polygon keeps
// between MinPoints and MaxPoints points, and an add or remove past a limit raises its event instead.
// No drawing view is supplied (the overlay shows empty); the view calls SelectPoint and AddPoint.
namespace Axis.UI.Controls.PolygonOverlay
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Input;
    using Axis.UI.Mvvm;

    public class PolygonOverlayControlViewModel : ViewModelBase, IPolygonOverlayControlViewModel
    {
        public const int MinPoints = 3;
        public const int MaxPoints = 10;

        private readonly ObservableCollection<Point> includePolygon = new ObservableCollection<Point>();
        private readonly ObservableCollection<Point> excludePolygon = new ObservableCollection<Point>();
        private ObservableCollection<Point> selectedPolygon;
        private int selectedIndex = -1;

        public PolygonOverlayControlViewModel()
        {
            RemoveSelectedPointCommand = new RelayCommand(RemoveSelectedPoint, () => selectedPolygon != null);
        }

        public event EventHandler ReachedMaxPointLimit;

        public event EventHandler ReachedMinPointLimit;

        public IEnumerable<Point> IncludePolygon => includePolygon;

        public IEnumerable<Point> ExcludePolygon => excludePolygon;

        public bool IsExcludePolygonVisible
        {
            get => Get<bool>();
            set => Set(value);
        }

        public ICommand RemoveSelectedPointCommand { get; }

        public void InitializePolygons(IEnumerable<Point> includePolygon, IEnumerable<Point> excludePolygon)
        {
            Fill(this.includePolygon, includePolygon);
            Fill(this.excludePolygon, excludePolygon);
            selectedPolygon = null;
            selectedIndex = -1;
        }

        public void SelectPoint(bool inExcludePolygon, int index)
        {
            selectedPolygon = inExcludePolygon ? excludePolygon : includePolygon;
            selectedIndex = index;
        }

        public void AddPoint(bool inExcludePolygon, int index, Point point)
        {
            var polygon = inExcludePolygon ? excludePolygon : includePolygon;
            if (polygon.Count >= MaxPoints)
            {
                ReachedMaxPointLimit?.Invoke(this, EventArgs.Empty);
                return;
            }

            polygon.Insert(index, point);
        }

        private static void Fill(ObservableCollection<Point> polygon, IEnumerable<Point> points)
        {
            polygon.Clear();
            foreach (var point in points ?? Enumerable.Empty<Point>())
            {
                polygon.Add(point);
            }
        }

        private void RemoveSelectedPoint()
        {
            if (selectedPolygon.Count <= MinPoints)
            {
                ReachedMinPointLimit?.Invoke(this, EventArgs.Empty);
                return;
            }

            selectedPolygon.RemoveAt(selectedIndex);
            selectedPolygon = null;
            selectedIndex = -1;
        }
    }
}
