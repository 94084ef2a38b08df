using System;
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media.Animation;

using Kindler.Extensions;


namespace Kindler.UI
{
	/// <summary>
	/// A label component that spells the famously known Kindle's logo.
	/// </summary>
	public partial class KindlerLabel : UserControl
	{
		/// <summary>
		/// Constructs a new label with Kindle's logo spelling.
		/// </summary>
		public KindlerLabel()
		{
			// InitializeComponent must run first so the named labels exist before any animation
			// targets them.
			this.InitializeComponent();

			// The control handles its own tunnelling events, so the storyboards run whenever
			// IsMinimized changes, even with no outside listener.
			this.Minimized += new RoutedEventHandler(this.KindlerLabel_Minimized);
			this.Maximized += new RoutedEventHandler(this.KindlerLabel_Maximized);
		}


		/// <summary>
		/// Indicates whether the KindlerLabel are minimized or maximazed. 
		/// The default is false.
		/// </summary>
		public bool IsMinimized
		{
			get { return (bool)(this.GetValue(IsMinimizedProperty)); }
			set { this.SetValue(IsMinimizedProperty, value); }
		}
		/// <summary>
		/// Identifies the <see cref="IsMinimized"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty IsMinimizedProperty =
			DependencyProperty.Register(
				"IsMinimized", typeof(bool), typeof(KindlerLabel),
				new PropertyMetadata(false, KindlerLabel.IsMinimizedChanged_Callback));

		private static void IsMinimizedChanged_Callback(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			// The new value is read back from the object rather than from e.NewValue; for a bool
			// property both give the same result.
			bool isMinimized = (bool)(d.GetValue(e.Property));
			var label = d as KindlerLabel;

			// Any change of IsMinimized raises exactly one of the two events: true raises
			// Minimized, false raises Maximized.
			if (isMinimized)
			{ label?.OnMinimized(); }
			else
			{ label?.OnMaximized(); }
		}


		/// <summary>
		/// Gets or sets the <see cref="Storyboard"/> that
		/// "minimize" the <see cref="UserControl"/> when activated. 
		/// By default, no Storyboard is specified for the animation.
		/// </summary>
		public Storyboard MinimizingAnimation
		{
			get { return (Storyboard)(this.GetValue(MinimizingAnimationProperty)); }
			set { this.SetValue(MinimizingAnimationProperty, value); }
		}
		// Using a DependencyProperty as the backing store for MinimizingAnimation.  This enables animation, styling, binding, etc...
		public static readonly DependencyProperty MinimizingAnimationProperty =
			DependencyProperty.Register("MinimizingAnimation", typeof(Storyboard), typeof(KindlerLabel), new PropertyMetadata(null));

		/// <summary>
		/// Identifies the <see cref="Minimized"/> routed event.
		/// </summary>
		public static readonly RoutedEvent MinimizedEvent =
			EventManager.RegisterRoutedEvent(
				"Minimized", RoutingStrategy.Tunnel, typeof(RoutedEventHandler), typeof(KindlerLabel));

		/// <summary>
		/// Occurs when the label is minimized.
		/// </summary>
		public event RoutedEventHandler Minimized
		{
			add { this.AddHandler(MinimizedEvent, value); }
			remove { this.RemoveHandler(MinimizedEvent, value); }
		}

		/// <summary>
		/// Raises the <see cref="Minimized"/> event.
		/// </summary>
		private void RaiseMinimizedEvent()
		{
			this.RaiseEvent(new RoutedEventArgs(MinimizedEvent));
		}

		protected void OnMinimized() => this.RaiseMinimizedEvent();
		/// <summary>
		/// Runs as an async void handler, so it returns to RaiseEvent at the first await; e.Handled
		/// is set only after the storyboard finishes, too late to stop the route that is already
		/// raising.
		/// </summary>
		private async void KindlerLabel_Minimized(object sender, RoutedEventArgs e)
		{
			// With no storyboard set, the event is only marked handled and nothing animates.
			if (this.MinimizingAnimation.IsNotNull())
			{
				// ConfigureAwait(false) means the code after the await may run off the UI thread.
				await this.MinimizingAnimation.BeginAsync().ConfigureAwait(false);
			}
			e.Handled = true;
		}


		/// <summary>
		/// Gets or sets the <see cref="Storyboard"/> that
		/// "maximize" the <see cref="UserControl"/> when activated. 
		/// By default, no Storyboard is specified for the animation.
		/// </summary>
		public Storyboard MaximizingAnimation
		{
			get { return (Storyboard)(this.GetValue(MaximizingAnimationProperty)); }
			set { this.SetValue(MaximizingAnimationProperty, value); }
		}
		// Using a DependencyProperty as the backing store for MaximizingAnimation.  This enables animation, styling, binding, etc...
		public static readonly DependencyProperty MaximizingAnimationProperty =
			DependencyProperty.Register("MaximizingAnimation", typeof(Storyboard), typeof(KindlerLabel), new PropertyMetadata(null));

		/// <summary>
		/// Identifies the <see cref="Maximized"/> routed event.
		/// </summary>
		public static readonly RoutedEvent MaximizedEvent =
			EventManager.RegisterRoutedEvent(
				"Maximized", RoutingStrategy.Tunnel, typeof(RoutedEventHandler), typeof(KindlerLabel));

		/// <summary>
		/// Occurs when the label is maximized.
		/// </summary>
		public event RoutedEventHandler Maximized
		{
			add { this.AddHandler(MaximizedEvent, value); }
			remove { this.RemoveHandler(MaximizedEvent, value); }
		}

		/// <summary>
		/// Raises the <see cref="Maximized"/> event.
		/// </summary>
		private void RaiseMaximizedEvent()
		{
			this.RaiseEvent(new RoutedEventArgs(MaximizedEvent));
		}

		protected void OnMaximized() => this.RaiseMaximizedEvent();
		/// <summary>
		/// Mirrors KindlerLabel_Minimized, so the same timing of e.Handled applies here.
		/// </summary>
		private async void KindlerLabel_Maximized(object sender, RoutedEventArgs e)
		{
			if (this.MaximizingAnimation.IsNotNull())
			{
				await this.MaximizingAnimation.BeginAsync().ConfigureAwait(false);
			}
			e.Handled = true;
		}
	}
}
