/*
 * Builds a default look for the key in code rather than XAML: a control template of a Border
 * around a centred ContentPresenter, plus default colours, border and padding for this type only.
 * Click and Command handling come unchanged from ButtonBase.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace Virtual_Console.Control
{
    /// <summary>
    /// A front-panel key: a plain button drawn as a bordered box around its content (a picture
    /// or a label). The panel reads its Tag or binds its Command like any ButtonBase.
    /// </summary>
    public class ImageButton : ButtonBase
    {
        /// <summary>
        /// A static constructor runs once per type, which WPF requires here, because calling
        /// OverrideMetadata twice for the same type throws.
        /// </summary>
        static ImageButton()
        {
            // Template bindings tie each Border property to the button's own, so setting
            // Background or Padding on one key still restyles it.
            FrameworkElementFactory border = new FrameworkElementFactory(typeof(Border));
            border.SetValue(Border.BackgroundProperty, new TemplateBindingExtension(BackgroundProperty));
            border.SetValue(Border.BorderBrushProperty, new TemplateBindingExtension(BorderBrushProperty));
            border.SetValue(Border.BorderThicknessProperty, new TemplateBindingExtension(BorderThicknessProperty));
            border.SetValue(Border.PaddingProperty, new TemplateBindingExtension(PaddingProperty));
            FrameworkElementFactory content = new FrameworkElementFactory(typeof(ContentPresenter));
            content.SetValue(ContentPresenter.HorizontalAlignmentProperty, HorizontalAlignment.Center);
            content.SetValue(ContentPresenter.VerticalAlignmentProperty, VerticalAlignment.Center);
            border.AppendChild(content);

            // These are only defaults, so a Template, Style or local value set on an instance wins
            // over them.
            TemplateProperty.OverrideMetadata(typeof(ImageButton), new FrameworkPropertyMetadata(new ControlTemplate(typeof(ImageButton)) { VisualTree = border }));
            BackgroundProperty.OverrideMetadata(typeof(ImageButton), new FrameworkPropertyMetadata(Brushes.LightGray));
            BorderBrushProperty.OverrideMetadata(typeof(ImageButton), new FrameworkPropertyMetadata(Brushes.Gray));
            BorderThicknessProperty.OverrideMetadata(typeof(ImageButton), new FrameworkPropertyMetadata(new Thickness(1)));
            PaddingProperty.OverrideMetadata(typeof(ImageButton), new FrameworkPropertyMetadata(new Thickness(6, 2, 6, 2)));
        }
    }
}
