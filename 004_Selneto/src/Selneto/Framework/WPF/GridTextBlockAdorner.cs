/*
 * Shows a text block over an adorned element using two grids stacked at the same size. One is a
 * background grid filled with a solid color. The other is a positioning grid whose middle Auto row
 * holds the text between two Star rows, which centers it vertically. The constructor registers
 * both grids as logical and visual children. Measuring consults only the background grid, and
 * arranging gives both grids the same rectangle. Visual index 0 is the background, so the
 * positioning grid and its text render on top.
 */
using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace Selneto.Framework.WPF
{
    public class GridTextBlockAdorner : Adorner
    {
        /// <summary>
        /// Exposed through PBackgroundGrid, so callers can change its opacity or brush after
        /// construction.
        /// </summary>
        private Grid _BackgroundGrid;
        private Grid _PositioningGrid;
        private ArrayList _logicalChildren;
        private TextBlock _textBlock;

        public TextBlock PTextBlock
        {
            get
            {
                return _textBlock;
            }
        }

        public Grid PPositioningGrid
        {
            get { return _PositioningGrid; }
        }

        public Grid PBackgroundGrid
        {
            get { return _BackgroundGrid; }
        }

        public GridTextBlockAdorner(UIElement sAdornedElement, TextBlock sTextBlock, double sWidth, double sHeight, Color sGridBackgroundColor)
            : base(sAdornedElement)
        {
            _BackgroundGrid = new Grid();
            // With opacity 0 the background color stays invisible until this value is changed.
            _BackgroundGrid.Opacity = 0;
            _BackgroundGrid.Width = sWidth;
            _BackgroundGrid.Height = sHeight;
            _BackgroundGrid.Background = new SolidColorBrush(sGridBackgroundColor);
            _BackgroundGrid.RowDefinitions.Add(new RowDefinition());
            _BackgroundGrid.RowDefinitions[0].Height = new GridLength(1, GridUnitType.Star);
            _BackgroundGrid.ColumnDefinitions.Add(new ColumnDefinition());
            _BackgroundGrid.ColumnDefinitions[0].Width = new GridLength(1, GridUnitType.Star);
            _BackgroundGrid.HorizontalAlignment = HorizontalAlignment.Stretch;
            _BackgroundGrid.VerticalAlignment = VerticalAlignment.Stretch;

            _PositioningGrid = new Grid();
            _PositioningGrid.Opacity = 1;
            _PositioningGrid.Width = sWidth;
            _PositioningGrid.Height = sHeight;
            _PositioningGrid.RowDefinitions.Add(new RowDefinition());
            _PositioningGrid.RowDefinitions.Add(new RowDefinition());
            _PositioningGrid.RowDefinitions.Add(new RowDefinition());
            _PositioningGrid.RowDefinitions[0].Height = new GridLength(1, GridUnitType.Star);
            // The Auto row takes the text's height and the two Star rows split what remains
            // equally; for example, a height of 100 with text 20 tall leaves 40 above and 40
            // below.
            _PositioningGrid.RowDefinitions[1].Height = new GridLength(1, GridUnitType.Auto);
            _PositioningGrid.RowDefinitions[2].Height = new GridLength(1, GridUnitType.Star);
            _PositioningGrid.ColumnDefinitions.Add(new ColumnDefinition());
            _PositioningGrid.ColumnDefinitions[0].Width = new GridLength(1, GridUnitType.Star);
            _PositioningGrid.HorizontalAlignment = HorizontalAlignment.Stretch;
            _PositioningGrid.VerticalAlignment = VerticalAlignment.Stretch;
            // The text block is parented here, so it cannot already belong to another panel.
            _PositioningGrid.Children.Add(sTextBlock);

            Grid.SetColumn(sTextBlock, 0);
            Grid.SetRow(sTextBlock, 1);

            _textBlock = sTextBlock;

            AddLogicalChild(_BackgroundGrid);
            AddVisualChild(_BackgroundGrid);

            AddLogicalChild(_PositioningGrid);
            AddVisualChild(_PositioningGrid);
        }

        protected override Size MeasureOverride(Size constraint)
        {
            // The desired size comes only from the background grid, whose fixed Width and Height
            // make it sWidth by sHeight within the constraint.
            _BackgroundGrid.Measure(constraint);
            return _BackgroundGrid.DesiredSize;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {

            // The rectangle starts at the adorner's own origin, so both grids cover exactly the
            // same area.
            Rect adornedElementRect = new Rect(new Point(0, 0), finalSize);
            _BackgroundGrid.Arrange(adornedElementRect);
            _PositioningGrid.Arrange(adornedElementRect);
            return finalSize;
        }

        protected override int VisualChildrenCount
        {
            // This fixed count must stay in step with the two indices GetVisualChild handles.
            get { return 2; }
        }

        protected override Visual GetVisualChild(int index)
        {
            if (index > 1)
            {
                throw new ArgumentOutOfRangeException("index");
            }

            // Index 0 is drawn first, beneath index 1.
            if (index.Equals(0))
            {
                return _BackgroundGrid;
            }

            return _PositioningGrid;
        }

        protected override System.Collections.IEnumerator LogicalChildren
        {
            get
            {

                // The list is built on first use and reused for later enumerations.
                if (_logicalChildren == null)
                {
                    _logicalChildren = new ArrayList();
                    _logicalChildren.Add(_BackgroundGrid);
                    _logicalChildren.Add(_PositioningGrid);
                }

                return _logicalChildren.GetEnumerator();
            }
        }
    }
}
