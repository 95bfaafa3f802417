// Stand-in for Syncfusion SfChart (Syncfusion.SfChart.XForms): a plain Forms view that keeps the
// series, axes, title, legend, behaviours and annotations the stats pages give it, so a host can
// list the points it would draw; SaveAsImage draws them into an image file.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using Xamarin.Forms;

namespace Syncfusion.SfChart.XForms
{
    [ContentProperty(nameof(Series))]
    public class SfChart : View
    {
        private ChartTitle _title;
        private ChartLegend _legend;
        private ChartAxis _primaryAxis;
        private ChartAxis _secondaryAxis;

        public SfChart()
        {
            Series = OwnedCollection<ChartSeries>();
            ChartAnnotations = OwnedCollection<ChartAnnotation>();
        }

        public ObservableCollection<ChartSeries> Series { get; }

        public ObservableCollection<ChartAnnotation> ChartAnnotations { get; }

        public IList<ChartBehavior> ChartBehaviors { get; } = new List<ChartBehavior>();

        public ChartColorModel ColorModel { get; set; }

        public ChartTitle Title
        {
            get => _title;
            set => _title = this.Own(value);
        }

        public ChartLegend Legend
        {
            get => _legend;
            set => _legend = this.Own(value);
        }

        public ChartAxis PrimaryAxis
        {
            get => _primaryAxis;
            set => _primaryAxis = this.Own(value);
        }

        public ChartAxis SecondaryAxis
        {
            get => _secondaryAxis;
            set => _secondaryAxis = this.Own(value);
        }

        /// <summary>
        /// Writes the chart's points as an image into the device's Pictures folder, where the
        /// Android control saves it; the file name's extension picks PNG or JPEG. HERMES_DEVICE_DIR
        /// names the device's folder, as for the Android and Xamarin.Essentials stand-ins.
        /// </summary>
        public void SaveAsImage(string fileName)
        {
            var device = Environment.GetEnvironmentVariable("HERMES_DEVICE_DIR");
            if (string.IsNullOrEmpty(device))
            {
                device = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "hermes-device");
            }

            ChartImage.Save(this, Path.Combine(Directory.CreateDirectory(Path.Combine(device, "Pictures")).FullName, fileName));
        }

        /// <summary>
        /// The series, title, legend, axes and annotations bind against the chart's context.
        /// </summary>
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            var parts = Series.Cast<Element>().Concat(ChartAnnotations).Concat(new Element[] { Title, Legend, PrimaryAxis, SecondaryAxis });
            foreach (var part in parts.Where(x => x != null))
            {
                SetInheritedBindingContext(part, BindingContext);
            }
        }

        private ObservableCollection<T> OwnedCollection<T>() where T : Element
        {
            var items = new ObservableCollection<T>();
            items.CollectionChanged += (sender, e) =>
            {
                foreach (T item in e.NewItems ?? Array.Empty<T>())
                {
                    this.Own(item);
                }
            };
            return items;
        }
    }

    internal static class ElementExtensions
    {
        /// <summary>
        /// Makes the owner the part's parent, so the part's dynamic resources resolve and its
        /// bindings see the owner's binding context.
        /// </summary>
        internal static T Own<T>(this Element owner, T part) where T : Element
        {
            if (part != null)
            {
                part.Parent = owner;
            }

            return part;
        }
    }
}
