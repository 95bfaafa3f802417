/*
 * Defines the summary view's code-behind and a shared row template that renders each EventSummary
 * as an image beside two labels. Taps are routed back to commands on the SummaryViewModel found up
 * the visual tree, and each tap passes the row's event type as the command parameter.
 */
using System.Runtime.CompilerServices;
using ProjectHermes.Features.Home.Summary.Models;
using VelriVik.Mobile.Common.Shared.Infrastructure.MVVM;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ProjectHermes.Features.Home.Summary
{
  [XamlCompilation( XamlCompilationOptions.Compile )]
  public partial class SummaryView : CustomContentView
  {
    /// <summary>
    /// The summary screen shows no back button, and it gets no bottom safe-area padding either.
    /// </summary>
    public override bool ShouldShowNavigationBackButton { get; protected set; } = false;

    public override bool ShouldApplyBottomSafeAreaPadding { get; protected set; } = false;

    /// <summary>
    /// The template is static, so one instance is shared, but its factory runs once for each row
    /// created and builds fresh controls every time.
    /// </summary>
    public static DataTemplate EventSummaryTemplate { get; } = new DataTemplate( () =>
    {
      // Each row's binding context is an EventSummary, while the commands live on the view model.
      // The commands are therefore resolved on the nearest ancestor whose binding context is a
      // SummaryViewModel.
      var viewModelSource = new RelativeSource
      {
        Mode = RelativeBindingSourceMode.FindAncestorBindingContext,
        AncestorType = typeof( SummaryViewModel )
      };

      var root = new Grid
      {
        ColumnDefinitions =
        {
          new ColumnDefinition { Width = GridLength.Auto },
          new ColumnDefinition { Width = GridLength.Star }
        },
        RowDefinitions =
        {
          new RowDefinition { Height = GridLength.Auto },
          new RowDefinition { Height = GridLength.Auto }
        }
      };
      root.SetBinding( VisualElement.IsVisibleProperty, nameof( EventSummary.IsVisible ) );

      var filteredEventsTap = new TapGestureRecognizer();
      // Binding the recognizer's own context to the row item lets the EventType parameter path
      // resolve against the EventSummary.
      filteredEventsTap.SetBinding( BindableObject.BindingContextProperty, "." );
      filteredEventsTap.SetBinding( TapGestureRecognizer.CommandProperty,
        new Binding( nameof( SummaryViewModel.ViewFilteredEventsCommand ), source: viewModelSource ) );
      filteredEventsTap.SetBinding( TapGestureRecognizer.CommandParameterProperty, nameof( EventSummary.EventType ) );
      root.GestureRecognizers.Add( filteredEventsTap );

      var image = new Image();
      // The image carries its own recognizer, bound to ViewSpecificEventCommand, separate from the
      // row-wide one bound to ViewFilteredEventsCommand.
      var specificEventTap = new TapGestureRecognizer();
      specificEventTap.SetBinding( BindableObject.BindingContextProperty, "." );
      specificEventTap.SetBinding( TapGestureRecognizer.CommandProperty,
        new Binding( nameof( SummaryViewModel.ViewSpecificEventCommand ), source: viewModelSource ) );
      specificEventTap.SetBinding( TapGestureRecognizer.CommandParameterProperty, nameof( EventSummary.EventType ) );
      image.GestureRecognizers.Add( specificEventTap );
      image.SetBinding( Image.SourceProperty, nameof( EventSummary.EventImage ) );

      var lastEventTimeLabel = new Label();
      lastEventTimeLabel.SetBinding( Label.TextProperty, nameof( EventSummary.ReadableLastEventTime ) );

      var lastEventDetailsLabel = new Label();
      lastEventDetailsLabel.SetBinding( Label.TextProperty, nameof( EventSummary.LastEventDetails ) );

      // The image sits in the auto-width first column and spans both rows. In the second column,
      // the time label goes in the top row and the details label in the row below it.
      root.Children.Add( image, 0, 0 );
      Grid.SetRowSpan( image, 2 );
      root.Children.Add( lastEventTimeLabel, 1, 0 );
      root.Children.Add( lastEventDetailsLabel, 1, 1 );

      return root;
    } );

    public SummaryView()
    {
      InitializeComponent();
    }
  }
}
