using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Valmebex.UILibrary.Wpf
{
	/// <summary>The answer to a WPF dialog message.</summary>
	public enum DialogResult
	{
		None,
		Ok,
		Cancel,
		Yes,
		No
	}

	/// <summary>
	/// Shows its content only while IsRevealed is set; collapsed otherwise.
	/// </summary>
	public class Revealer : ContentControl
	{
		public static readonly DependencyProperty IsRevealedProperty =
			DependencyProperty.Register("IsRevealed", typeof(bool), typeof(Revealer),
			new PropertyMetadata(true, (d, e) => ((Revealer)d).Visibility = (bool)e.NewValue ? Visibility.Visible : Visibility.Collapsed));

		public bool IsRevealed
		{
			get { return (bool)GetValue(IsRevealedProperty); }
			set { SetValue(IsRevealedProperty, value); }
		}
	}

	/// <summary>
	/// A number box with up and down buttons; Value is kept between Minimum and Maximum.
	/// </summary>
	public class NumericUpDown : UserControl
	{
		public static readonly DependencyProperty ValueProperty =
			DependencyProperty.Register("Value", typeof(double), typeof(NumericUpDown),
			new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((NumericUpDown)d).ShowValue(), CoerceValue));

		public static readonly DependencyProperty MinimumProperty =
			DependencyProperty.Register("Minimum", typeof(double), typeof(NumericUpDown), new PropertyMetadata(double.MinValue, Recoerce));

		public static readonly DependencyProperty MaximumProperty =
			DependencyProperty.Register("Maximum", typeof(double), typeof(NumericUpDown), new PropertyMetadata(double.MaxValue, Recoerce));

		public static readonly DependencyProperty IncrementProperty =
			DependencyProperty.Register("Increment", typeof(double), typeof(NumericUpDown), new PropertyMetadata(1.0));

		private TextBox m_Text = new TextBox();

		public NumericUpDown()
		{
			RepeatButton up = new RepeatButton() { Content = "\u25B2", FontSize = 6 };
			RepeatButton down = new RepeatButton() { Content = "\u25BC", FontSize = 6 };
			up.Click += (s, e) => Value += Increment;
			down.Click += (s, e) => Value -= Increment;
			m_Text.LostFocus += (s, e) => Commit();
			StackPanel buttons = new StackPanel();
			buttons.Children.Add(up);
			buttons.Children.Add(down);
			DockPanel panel = new DockPanel();
			DockPanel.SetDock(buttons, Dock.Right);
			panel.Children.Add(buttons);
			panel.Children.Add(m_Text);
			Content = panel;
			ShowValue();
		}

		public double Value
		{
			get { return (double)GetValue(ValueProperty); }
			set { SetValue(ValueProperty, value); }
		}

		public double Minimum
		{
			get { return (double)GetValue(MinimumProperty); }
			set { SetValue(MinimumProperty, value); }
		}

		public double Maximum
		{
			get { return (double)GetValue(MaximumProperty); }
			set { SetValue(MaximumProperty, value); }
		}

		public double Increment
		{
			get { return (double)GetValue(IncrementProperty); }
			set { SetValue(IncrementProperty, value); }
		}

		private void Commit()
		{
			double value;
			if (double.TryParse(m_Text.Text, out value))
				Value = value;
			ShowValue();
		}

		private void ShowValue()
		{
			m_Text.Text = Value.ToString();
		}

		private static object CoerceValue(DependencyObject d, object value)
		{
			NumericUpDown box = (NumericUpDown)d;
			return Math.Max(box.Minimum, Math.Min(box.Maximum, (double)value));
		}

		private static void Recoerce(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			d.CoerceValue(ValueProperty);
		}
	}

	/// <summary>Drawing helpers for WPF visuals.</summary>
	public static class VisualExtensions
	{
		/// <summary>Renders an arranged element to a 96 dpi bitmap of its render size.</summary>
		public static RenderTargetBitmap RenderToBitmap(this FrameworkElement element)
		{
			RenderTargetBitmap bitmap = new RenderTargetBitmap(Math.Max(1, (int)Math.Ceiling(element.ActualWidth)), Math.Max(1, (int)Math.Ceiling(element.ActualHeight)), 96, 96, PixelFormats.Pbgra32);
			bitmap.Render(element);
			return bitmap;
		}
	}
}
