// Stand-in for ScottPlot.WPF's WpfPlot control, which the package registry here does not serve.
// It holds a real ScottPlot.Plot and shows ScottPlot's own drawing of it at the element's size.
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace ScottPlot.WPF
{
    public class WpfPlot : FrameworkElement
    {
        public Plot Plot { get; } = new Plot();

        // Drawing waits for OnRender, which WPF runs once the element has its size and again on resize.
        public void Refresh() => InvalidateVisual();

        protected override void OnRender(DrawingContext dc)
        {
            int largura = (int)ActualWidth, altura = (int)ActualHeight;
            if (largura <= 0 || altura <= 0)
                return;

            using var png = new MemoryStream(Plot.GetImageBytes(largura, altura, ImageFormat.Png));
            var imagem = BitmapFrame.Create(png, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
            dc.DrawImage(imagem, new Rect(0, 0, largura, altura));
        }
    }
}
