/*
 * Lays out children as a WPF panel in equal-sized cells, wrapping them into rows and splitting the
 * rows into pages that sit side by side, each ViewportWidth wide. MeasureOverride picks the cell
 * size from the largest desired size among counted children. It also stores the row count and the
 * size of the last row in fields that ArrangeOverride reads, so arranging relies on a measure pass
 * having run first. Children count only if their DataContext is non-null, they are not collapsed
 * and their desired size is positive in both dimensions.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Unbroken.ValtaLor.Windows.Desktop.Controls
{
	public class PagedUniformWrapPanel : Panel
	{
		protected override Size ArrangeOverride(Size finalSize)
		{
			// A zero cell size means measuring found nothing to place. A cell taller than the
			// final height cannot fit even one row.
			if (this._itemSize.Height == 0.0 || this._itemSize.Width == 0.0 || this._itemSize.Height > finalSize.Height)
			{
				return new Size(0.0, 0.0);
			}
			int columns = (int)Math.Floor(this.ViewportWidth / this._itemSize.Width);
			if (columns == 0)
			{
				return new Size(0.0, 0.0);
			}
			double gap;
			double columnWidth = this.ViewportWidth / (double)columns;
			double x = 0.0;
			int index = -1;
			int rowInPage = 0;
			// y starts one row step above zero, so the first row's increment lands it at 0.
			double y = -this._itemSize.Height - this.ItemGap.Height;
			int page = 0;
			int row = 0;
			foreach (FrameworkElement element in base.InternalChildren)
			{
				if (element.DataContext != null && element.Visibility != Visibility.Collapsed && element.DesiredSize.Width > 0.0 && element.DesiredSize.Height > 0.0)
				{
					// Every columns-th counted child starts a row; with 3 columns, indexes 0, 3
					// and 6 begin rows.
					if (++index % columns == 0)
					{
						rowInPage++;
						row++;
						// A new page begins when the next row would overflow the height or exceed
						// MaxRows. y then returns to the top and the row becomes the page's first.
						if ((y += this._itemSize.Height + this.ItemGap.Height) + this._itemSize.Height > finalSize.Height || (this.MaxRows > 0 && rowInPage > this.MaxRows))
						{
							y = 0.0;
							page++;
							rowInPage = 1;
						}
						x = (double)page * this.ViewportWidth;
						// Only the final row, which may be partial, is aligned. For example, with
						// ViewportWidth 300, columnWidth 100 and 1 item, Center shifts x by 100.
						if (row == this._rowCount)
						{
							if (base.HorizontalAlignment == HorizontalAlignment.Center)
							{
								x += (this.ViewportWidth - columnWidth * (double)this._lastRowItemCount) / 2.0;
							}
							else if (base.HorizontalAlignment == HorizontalAlignment.Right)
							{
								x += this.ViewportWidth - columnWidth * (double)this._lastRowItemCount;
							}
						}
					}
					FrameworkElement arrangedElement = element;
					double left = x;
					double top = y;
					double width = columnWidth;
					// The last column gets no gap, so the row's right edge meets the page edge.
					if ((index + 1) % columns == 0 || columns == 1)
					{
						gap = 0.0;
					}
					else
					{
						Size itemGap = this.ItemGap;
						gap = itemGap.Width;
					}
					arrangedElement.Arrange(new Rect(left, top, width - gap, Math.Min(finalSize.Height, this._itemSize.Height)));
					x += columnWidth;
				}
			}
			return finalSize;
		}

		protected override Size MeasureOverride(Size availableSize)
		{
			if (this.ViewportWidth <= 0.0)
			{
				return new Size(0.0, 0.0);
			}
			// Reset so the cell size reflects only the current children.
			this._itemSize = new Size(0.0, 0.0);
			int count = 0;
			foreach (FrameworkElement element in base.InternalChildren)
			{
				if (element.DataContext != null)
				{
					element.Measure(availableSize);
					if (element.Visibility != Visibility.Collapsed && element.DesiredSize.Width > 0.0 && element.DesiredSize.Height > 0.0)
					{
						count++;
						this._itemSize.Height = Math.Max(element.DesiredSize.Height, this._itemSize.Height);
						this._itemSize.Width = Math.Max(element.DesiredSize.Width, this._itemSize.Width);
					}
				}
			}
			if (count != 0 && this._itemSize.Height != 0.0 && this._itemSize.Width != 0.0)
			{
				this._itemSize.Width = Math.Min(this.ViewportWidth, this._itemSize.Width);
				if (availableSize.Height > 0.0)
				{
					this._itemSize.Height = Math.Min(availableSize.Height, this._itemSize.Height);
				}
				double columns = Math.Floor(this.ViewportWidth / this._itemSize.Width);
				// With 7 items and 3 columns the last row holds 1; with 6 the remainder is 0, so
				// it holds a full 3.
				this._lastRowItemCount = count % (int)columns;
				if (this._lastRowItemCount <= 0)
				{
					this._lastRowItemCount = (int)columns;
				}
				double rows = Math.Ceiling((double)count / columns);
				this._rowCount = (int)rows;
				int rowsPerPage;
				// With unbounded height, all rows fit on one page.
				if (availableSize.Height >= double.PositiveInfinity)
				{
					rowsPerPage = (int)rows;
				}
				else
				{
					// Each row costs height plus gap, but the last row needs no trailing gap, so
					// leftover space of a full cell adds a row. With cell 100, gap 20 and height
					// 340: floor gives 2, 100 remains, so 3 rows fit.
					rowsPerPage = (int)Math.Floor(availableSize.Height / (this._itemSize.Height + this.ItemGap.Height));
					if (availableSize.Height - (double)rowsPerPage * (this._itemSize.Height + this.ItemGap.Height) >= this._itemSize.Height)
					{
						rowsPerPage++;
					}
				}
				if (this.MaxRows > 0)
				{
					rowsPerPage = Math.Min(rowsPerPage, this.MaxRows);
				}
				// Never fewer than one page, so an empty row count still reports one viewport of
				// width.
				double pages = Math.Max(1.0, Math.Ceiling(rows / (double)rowsPerPage));
				return new Size(this.ViewportWidth * pages, Math.Min(availableSize.Height, Math.Max(0.0, (double)rowsPerPage * (this._itemSize.Height + this.ItemGap.Height) - this.ItemGap.Height)));
			}
			return new Size(0.0, 0.0);
		}

		/// <summary>
		/// ItemGap and ViewportWidth re-run measure and arrange when changed. MaxRows has no
		/// metadata, so its default of 0 means no row limit, and changing it does not by itself
		/// trigger layout.
		/// </summary>
		static PagedUniformWrapPanel()
		{
			PagedUniformWrapPanel.ItemGapProperty = DependencyProperty.Register("ItemGap", typeof(Size), typeof(PagedUniformWrapPanel), new FrameworkPropertyMetadata(new Size(0.0, 0.0), FrameworkPropertyMetadataOptions.AffectsArrange | FrameworkPropertyMetadataOptions.AffectsMeasure));
			PagedUniformWrapPanel.MaxRowsProperty = DependencyProperty.Register("MaxRows", typeof(int), typeof(PagedUniformWrapPanel));
			PagedUniformWrapPanel.ViewportWidthProperty = DependencyProperty.Register("ViewportWidth", typeof(double), typeof(PagedUniformWrapPanel), new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsArrange | FrameworkPropertyMetadataOptions.AffectsMeasure));
		}

		public Size ItemGap
		{
			get
			{
				return (Size)base.GetValue(PagedUniformWrapPanel.ItemGapProperty);
			}
			set
			{
				base.SetValue(PagedUniformWrapPanel.ItemGapProperty, value);
			}
		}

		public int MaxRows
		{
			get
			{
				return (int)base.GetValue(PagedUniformWrapPanel.MaxRowsProperty);
			}
			set
			{
				base.SetValue(PagedUniformWrapPanel.MaxRowsProperty, value);
			}
		}

		public double ViewportWidth
		{
			get
			{
				return (double)base.GetValue(PagedUniformWrapPanel.ViewportWidthProperty);
			}
			set
			{
				base.SetValue(PagedUniformWrapPanel.ViewportWidthProperty, value);
			}
		}

		/// <summary>
		/// Written by MeasureOverride and used in ArrangeOverride to align the final row.
		/// </summary>
		private int _lastRowItemCount;

		public static readonly DependencyProperty ItemGapProperty;

		public static readonly DependencyProperty MaxRowsProperty;

		public static readonly DependencyProperty ViewportWidthProperty;

		private int _rowCount;

		/// <summary>
		/// Largest counted desired size, clamped to ViewportWidth and the available height.
		/// </summary>
		private Size _itemSize;
	}
}
