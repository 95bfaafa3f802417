using ProjectHermes.Resources;
using VelriVik.Mobile.Common.Shared.Infrastructure.MVVM;
using System;
using Xamarin.Forms;

namespace ProjectHermes.Features.Home
{
    public partial class HomeView : BasePageView
    {
        private sealed partial class mo
        {
            internal object[] parentValues;
            internal HomeView root;

            public mo()
            {
            }

            /// <summary>
            /// Builds the add-activity panel, with a bold title above a wrapping, centred row of
            /// choices.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var grid = new Grid
                {
                    RowDefinitions = new RowDefinitionCollection
                    {
                        new RowDefinition { Height = GridLength.Auto },
                        new RowDefinition { Height = GridLength.Star }
                    }
                };

                var titleLabel = new Label
                {
                    Margin = new Thickness(10),
                    HorizontalTextAlignment = TextAlignment.Center,
                    FontAttributes = FontAttributes.Bold,
                    FontSize = 20,
                    Text = MobileResources.AddAnActivity
                };
                grid.Children.Add(titleLabel);

                var subEventsLayout = new FlexLayout
                {
                    Margin = new Thickness(10),
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    AlignContent = FlexAlignContent.Start,
                    AlignItems = FlexAlignItems.Start,
                    Direction = FlexDirection.Row,
                    JustifyContent = FlexJustify.Center,
                    Wrap = FlexWrap.Wrap
                };
                // The title is left in row 0, which sizes to its text, and the choices take the
                // remaining star row.
                Grid.SetRow(subEventsLayout, 1);
                // Resolved against the inherited binding context, so the panel's items follow the
                // SubEvents list of the current view model.
                subEventsLayout.SetBinding(BindableLayout.ItemsSourceProperty, nameof(HomeViewModel.SubEvents));

                // The item loader's array holds three slots for this level's objects followed by
                // every value from the enclosing levels, so an array of length 2 becomes length 5
                // with the inherited values at indexes 3 and 4.
                var itemParentValues = new object[parentValues.Length + 3];
                Array.Copy(parentValues, 0, itemParentValues, 3, parentValues.Length);
                var itemLoader = new mp
                {
                    parentValues = itemParentValues,
                    root = root
                };
                var itemTemplate = new DataTemplate(itemLoader.LoadDataTemplate);
                // Slots are filled after the loader is created, and that works because the loader
                // holds the same array, not a copy, so it sees these writes once items are built.
                itemParentValues[0] = itemTemplate;
                itemParentValues[1] = subEventsLayout;
                itemParentValues[2] = grid;
                BindableLayout.SetItemTemplate(subEventsLayout, itemTemplate);

                grid.Children.Add(subEventsLayout);
                return grid;
            }

            internal sealed partial class mp
            {
                internal object[] parentValues;
                internal HomeView root;

                public mp()
                {
                }
            }
        }
    }
}
