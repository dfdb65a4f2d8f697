/*
 * Draws a button according to its hover, press, focus and enabled state. The mouse overrides set
 * _isHovered and _isPressed, and OnPaint reads those flags to choose how to draw. OnPaint has two
 * paths. When settings exist, default Windows styles are off and the button sits on a WelcomeForm,
 * it fills a flat rectangle in theme colours taken from the settings. Otherwise it picks a
 * PushButtonState and draws through ButtonRenderer. Both paths then draw the text and an optional
 * image by hand, and a disabled image is dimmed by GetTransparentImage.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using Unbroken.ValtaLor.Windows.Desktop.Forms;

namespace Unbroken.ValtaLor.Windows.Desktop.FormsControls
{
    public class CustomButton : System.Windows.Forms.Button
    {
        /// <summary>
        /// Set true by OnMouseEnter and false by OnMouseLeave.
        /// </summary>
        private bool _isHovered = false;
        /// <summary>
        /// Stays true while a mouse button is held, even after the pointer leaves, until OnMouseUp
        /// clears it.
        /// </summary>
        private bool _isPressed = false;

        /// <summary>
        /// The flag is set before the base call, so the state is already current when base
        /// processing runs.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs mevent)
        {
            _isPressed = true;
            base.OnMouseDown(mevent);
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            _isHovered = true;
            base.OnMouseEnter(e);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            _isHovered = false;
            base.OnMouseLeave(e);
        }

        protected override void OnMouseUp(MouseEventArgs mevent)
        {
            _isPressed = false;
            base.OnMouseUp(mevent);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            PushButtonState state;

            // The null check on Root.DataManager comes before its Settings are read. FindForm must
            // return a WelcomeForm, or the standard renderer is used.
            if ((null != Root.DataManager) && !Root.DataManager.Settings.UseDefaultWindowsStyles && (FindForm() is WelcomeForm))
            {
                // Used only as the background of the focus rectangle at the end, whatever the
                // state.
                Color focusBackColor = Root.DataManager.Settings.DarkBackgroundColor;
                Color backColor;
                Color focusForeColor;
                Color borderColor;

                // Disabled is tested first, so a disabled button never shows hover or press
                // colours.
                if (!Enabled)
                {
                    backColor = Root.DataManager.Settings.DarkBackgroundColor;
                    focusForeColor = ControlPaint.Dark(Root.DataManager.Settings.ForegroundColor);
                    borderColor = ControlPaint.Dark(Root.DataManager.Settings.WindowBorderColor, 0.2f);
                }
                else if (_isHovered && _isPressed)
                {
                    backColor = Root.DataManager.Settings.DarkBackgroundColor;
                    focusForeColor = Root.DataManager.Settings.ForegroundColor;
                    borderColor = Root.DataManager.Settings.WindowBorderColor;
                }
                else if (!_isHovered)
                {
                    // All three not-hovered cases assign the same colours, so focus and
                    // AcceptButton status do not change the fill; focus is shown only by the
                    // rectangle drawn at the end.
                    if (!Focused)
                    {
                        if ((FindForm().AcceptButton != this) || (FindForm().ActiveControl is IButtonControl))
                        {
                            backColor = Root.DataManager.Settings.LightBackgroundColor;
                            focusForeColor = Root.DataManager.Settings.ForegroundColor;
                            borderColor = Root.DataManager.Settings.WindowBorderColor;
                        }
                        else
                        {
                            backColor = Root.DataManager.Settings.LightBackgroundColor;
                            focusForeColor = Root.DataManager.Settings.ForegroundColor;
                            borderColor = Root.DataManager.Settings.WindowBorderColor;
                        }
                    }
                    else
                    {
                        backColor = Root.DataManager.Settings.LightBackgroundColor;
                        focusForeColor = Root.DataManager.Settings.ForegroundColor;
                        borderColor = Root.DataManager.Settings.WindowBorderColor;
                    }
                }
                else
                {
                    // Hovered but not pressed: highlighted background.
                    backColor = Root.DataManager.Settings.HighlightedBackgroundColor;
                    focusForeColor = Root.DataManager.Settings.ForegroundColor;
                    borderColor = Root.DataManager.Settings.WindowBorderColor;
                }

                // One pixel is taken off each dimension because DrawRectangle draws one pixel past
                // the rectangle's size. A 75x23 button gives a 74x22 rectangle whose outline
                // covers pixels 0 to 74 and 0 to 22.
                Rectangle bounds = new Rectangle(0, 0, Width - 1, Height - 1);

                e.Graphics.FillRectangle(new SolidBrush(backColor), bounds);
                e.Graphics.DrawRectangle(new Pen(borderColor), bounds);

                // The text starts 2 units in, or 7 when an image is shown, each scaled by
                // GetDpiRatioValue. The width is not reduced by that offset.
                Rectangle textBounds = new Rectangle(Rendering.GetDpiRatioValue((Image == null ? 2 : 7)), 0, Width - 1, Height - 1);
                TextFormatFlags flags = TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis;

                // With keyboard cues off, "&Test" draws as "Test" with no underline.
                if (!ShowKeyboardCues)
                    flags |= TextFormatFlags.HidePrefix;

                // The text uses the ForeColor property; focusForeColor is used only for the focus
                // rectangle.
                TextRenderer.DrawText(e.Graphics, Text, Font, textBounds, ForeColor, Color.Transparent, flags);

                // The image is drawn at a scaled 16x16 with its left edge 8 units in, centred
                // vertically. At ratio 1 and height 23 it sits at y = (23 - 16) / 2 = 3.
                if (Image != null)
                    e.Graphics.DrawImage((Enabled ? Image : GetTransparentImage(Image, 0.5f)), new Rectangle(Rendering.GetDpiRatioValue(8),
                                                                                                            (Height - Rendering.GetDpiRatioValue(16)) / 2,
                                                                                                            Rendering.GetDpiRatioValue(16),
                                                                                                            Rendering.GetDpiRatioValue(16)));

                // The focus rectangle is inset 2 pixels from each edge.
                if (Focused && ShowFocusCues)
                    ControlPaint.DrawFocusRectangle(e.Graphics, Rectangle.Inflate(ClientRectangle, -2, -2), focusForeColor, focusBackColor);
            }
            else
            {
                // Priority is Disabled, then Pressed, then Hot, then Default or Normal. Unlike the
                // themed path, Pressed here does not need hover.
                if (Enabled)
                {
                    if (!_isPressed)
                    {
                        if (!_isHovered)
                        {
                            if (!Focused)
                            {
                                // An unfocused button is drawn as Default only when it is the
                                // form's AcceptButton and the active control is not another
                                // button; otherwise it is Normal.
                                if ((FindForm().AcceptButton != this) || (FindForm().ActiveControl is IButtonControl))
                                    state = PushButtonState.Normal;
                                else
                                    state = PushButtonState.Default;
                            }
                            else
                            {
                                state = PushButtonState.Default;
                            }
                        }
                        else
                        {
                            state = PushButtonState.Hot;
                        }
                    }
                    else
                    {
                        state = PushButtonState.Pressed;
                    }
                }
                else
                {
                    state = PushButtonState.Disabled;
                }

                // The parent background is painted over a rectangle one pixel larger on every
                // side, so the renderer's rounded corners show the parent rather than stale
                // pixels.
                ButtonRenderer.DrawParentBackground(e.Graphics, new Rectangle(-1, -1, Width + 2, Height + 2), this);
                // Focus cues are passed only when the button actually has focus.
                ButtonRenderer.DrawButton(e.Graphics, new Rectangle(0, 0, Width, Height), (Focused ? ShowFocusCues : false), state);

                Rectangle textBounds = new Rectangle(Rendering.GetDpiRatioValue((Image == null ? 2 : 7)),
                                                     0,
                                                     Width - 1,
                                                     Height - 1);
                TextFormatFlags flags = TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis;

                if (!ShowKeyboardCues)
                    flags |= TextFormatFlags.HidePrefix;

                TextRenderer.DrawText(e.Graphics, Text, Font, textBounds, ForeColor, Color.Transparent, flags);

                if (Image != null)
                {
                    // Apart from Overlay, every TextImageRelation uses the fixed 16x16 slot on the
                    // left. Overlay centres the image at its own size, scaled.
                    if (TextImageRelation != TextImageRelation.Overlay)
                    {
                        e.Graphics.DrawImage((!Enabled ? GetTransparentImage(Image, 0.5f) : Image), new Rectangle(Rendering.GetDpiRatioValue(8),
                                                                                                                 (Height - Rendering.GetDpiRatioValue(16)) / 2,
                                                                                                                 Rendering.GetDpiRatioValue(16),
                                                                                                                 Rendering.GetDpiRatioValue(16)));
                    }
                    else
                    {
                        // For a 32x32 image in a 75x23 button at ratio 1, the image is placed at x
                        // = (75 - 32) / 2 = 21 and y = (23 - 32) / 2 = -4, since integer division
                        // truncates toward zero.
                        Size imageSize = new Size(Rendering.GetDpiRatioValue(Image.Width), Rendering.GetDpiRatioValue(Image.Height));

                        e.Graphics.DrawImage((!Enabled ? GetTransparentImage(Image, 0.5f) : Image), new Rectangle((Width - imageSize.Width) / 2,
                                                                                                                 (Height - imageSize.Height) / 2,
                                                                                                                 imageSize.Width,
                                                                                                                 imageSize.Height));
                    }
                }
            }
        }

        /// <summary>
        /// Builds a new bitmap the same size as the source and draws the source into it with the
        /// alpha channel scaled by opacity.
        /// </summary>
        private static Bitmap GetTransparentImage(object image, float opacity)
        {
            Bitmap result = new Bitmap(((Image)image).Width, ((Image)image).Height);

            using (Graphics graphics = Graphics.FromImage(result))
            {
                ColorMatrix matrix = new ColorMatrix();
                ImageAttributes attributes = new ImageAttributes();

                // Matrix33 multiplies each pixel's alpha, so with 0.5 an opaque pixel of alpha 255
                // becomes about 127.
                matrix.Matrix33 = opacity;
                attributes.SetColorMatrix(matrix, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);
                graphics.DrawImage((Image)image, new Rectangle(0, 0, result.Width, result.Height), 0, 0, ((Image)image).Width, ((Image)image).Height, GraphicsUnit.Pixel, attributes);
            }

            return result;
        }
    }
}
