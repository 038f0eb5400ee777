/*
 * Runs a photo editor page that draws on a SkiaSharp canvas. It keeps a committed image in donebit
 * and a working image in rotatebit, and the paint handler uses the ad and fil flags to choose
 * between rotatebit and the adjust or filter preview. Each tool button opens a Done/Cancel bar.
 * Btndone_Clicked either commits the tool's result into donebit and rotatebit or restores
 * rotatebit from donebit, then builds a new canvas view. Rotation always redraws from donebit at
 * the running angle, while flips and adjustments work from rotatebit. Saving encodes donebit as
 * JPEG through a platform service, and after any Done the back button asks whether to save.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using picEditor.Services;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace picEditor
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PicEditorPage : ContentPage
    {

        SKBitmap originalbit;
        /// <summary>
        /// Working image that the canvas shows. Rotate and flip produce it, crop and adjust read
        /// it, and Cancel rebuilds it from donebit.
        /// </summary>
        SKBitmap rotatebit;
        SKBitmap cropbit;
        SKBitmap adjustbit;
        /// <summary>
        /// Last committed image. PErotate always starts from it, each filter press reloads from it,
        /// and PEsave encodes it.
        /// </summary>
        SKBitmap donebit;
        /// <summary>
        /// Filter preview. It is replaced with an empty bitmap when the Filter tool opens and
        /// refilled from donebit on every filter button press.
        /// </summary>
        SKBitmap filterbit;

        SKCanvasView skview;
        PEPhotoCropperCanvasView photocropper;
        Grid grid;
        int scal;
        /// <summary>
        /// Becomes 1 after the first Done. From then on, OnBackButtonPressed keeps the page open
        /// and asks whether to save.
        /// </summary>
        int don;
        /// <summary>
        /// 1 while the hue/saturation/luminosity preview in adjustbit is on screen.
        /// PETransferPixels sets it and Done, Cancel and the tool buttons clear it.
        /// </summary>
        int ad;
        /// <summary>
        /// Running rotation in degrees for the current Rotate session. Opening Rotate and
        /// committing with Done both reset it to 0.
        /// </summary>
        double angle;

        /// <summary>
        /// Active tool name. Btndone_Clicked uses it to pick its commit branch, and "Filter"
        /// reaches the final else there.
        /// </summary>
        string option = "";
        /// <summary>
        /// When it equals "filter", the paint handler draws filterbit. Done and Cancel clear it.
        /// </summary>
        string fil = "";

        /// <summary>
        /// CopyTo gives each bitmap its own pixels, so rotatebit, cropbit and donebit start equal
        /// to the input. adjustbit stays empty until the Adjust tool replaces it.
        /// </summary>
        public PicEditorPage(SKBitmap bitmap)
        {
            InitializeComponent();

            originalbit = new SKBitmap();
            donebit = new SKBitmap();
            rotatebit = new SKBitmap();
            cropbit = new SKBitmap();
            adjustbit = new SKBitmap();

            bitmap.CopyTo(originalbit);
            bitmap.CopyTo(rotatebit);
            bitmap.CopyTo(cropbit);
            bitmap.CopyTo(donebit);


            // The canvas view is built in code rather than XAML because Crop swaps it out of
            // sklimg and Btndone_Clicked creates a new one.
            skview = new SKCanvasView();
            skview.VerticalOptions = LayoutOptions.FillAndExpand;
            skview.PaintSurface += OnCanvasViewPaintSurface;

            sklimg.Children.Add(skview);

        }

        private void OnCanvasViewPaintSurface(object sender, SKPaintSurfaceEventArgs args)
        {
            SKImageInfo info = args.Info;
            SKSurface surface = args.Surface;
            SKCanvas canvas = surface.Canvas;

            canvas.Clear();

            // Which bitmap is shown depends on mode: adjustbit while adjusting, filterbit while a
            // filter is previewed, otherwise rotatebit as the working image.
            if (ad == 0)
            {
                if (fil == "filter")
                {
                    canvas.DrawBitmap(filterbit, info.Rect, PEBitmapStretch.Uniform);
                }
                else
                {
                    canvas.DrawBitmap(rotatebit, info.Rect, PEBitmapStretch.Uniform);
                }
            }
            else
            {
                canvas.DrawBitmap(adjustbit, info.Rect, PEBitmapStretch.Uniform);
            }
        }

        /// <summary>
        /// Replaces the canvas with a cropper over the current rotatebit inside a black grid. The
        /// crop result is only read when Done is pressed.
        /// </summary>
        private void Btncrop_Clicked(object sender, EventArgs e)
        {
            ad = 0;
            option = "Crop";

            sklSave.IsVisible = false;
            skldone.IsVisible = true;
            btncancel.IsVisible = true;
            btndone.IsVisible = true;

            SLSoption.IsVisible = false;
            SLoption.IsVisible = false;
            SLSAdjust.IsVisible = false;

            

            grid = new Grid()
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.Black,
                Padding = 5
            };



            photocropper = new PEPhotoCropperCanvasView(rotatebit);
            photocropper.BackgroundColor = Color.Black;

            sklimg.Children.Clear();
            grid.Children.Add(photocropper);
            sklimg.Children.Add(grid);

        }

        /// <summary>
        /// Handles both Done and Cancel. The sender decides whether the preview is committed or
        /// thrown away, and both paths end by rebuilding the canvas view.
        /// </summary>
        private void Btndone_Clicked(object sender, EventArgs e)
        {

            sklSave.IsVisible = true;

            ad = 0;

            fil = "";

            // Done has put any flip into donebit and Cancel has dropped it, so PErotate must not
            // apply it again.
            scal = 0;

            if (sender == btndone)
            {
                don = 1;
                if (option == "Crop")
                {
                    // After a crop, rotatebit and donebit point to the same bitmap object until a
                    // later step gives rotatebit a new one.
                    rotatebit = photocropper.CroppedBitmap;

                    donebit = rotatebit;
                }


                else if (option == "Rotate" || option == "Flip")
                {
                    // Copying the rotate or flip result into donebit makes it the base for the
                    // next PErotate call.
                    rotatebit.CopyTo(donebit);
                    SLSoption.IsVisible = false;
                    angle = 0;
                }
                else if (option == "Adjust")
                {

                    adjustbit.CopyTo(donebit);
                    adjustbit.CopyTo(rotatebit);

                    SLSoption.IsVisible = false;
                    angle = 0;
                }
                else
                {

                    SLSoption.IsVisible = false;
                    btnbw.IsVisible = false;
                    btnbright.IsVisible = false;
                    btnneg.IsVisible = false;
                    btnorg.IsVisible = false;

                    filterbit.CopyTo(donebit);
                    filterbit.CopyTo(rotatebit);

                }

            }

            else
            {
                // Cancel: overwriting rotatebit with donebit discards every uncommitted rotate,
                // flip or adjust change.
                donebit.CopyTo(rotatebit);
                SLSoption.IsVisible = false;
            }

            
            SLSAdjust.IsVisible = false;

            // Removes whichever child is present, either the cropper grid or the old canvas, so
            // that exactly one fresh canvas view is added below.
            if (sklimg.Children.Count > 0 ) {
                sklimg.Children.Clear();
            }
            
            skview = new SKCanvasView();
            skview.VerticalOptions = LayoutOptions.FillAndExpand;
            skview.PaintSurface += OnCanvasViewPaintSurface;
            skldone.IsVisible = false;
            SLoption.IsVisible = true;
            sklimg.Children.Add(skview);
        }

        /// <summary>
        /// Reads all three sliders on every change and recomputes the whole preview from rotatebit,
        /// so adjustments never compound. Saturation and luminosity sliders act as powers of two: a
        /// value of 0 gives factor 1, 1 doubles and -1 halves.
        /// </summary>
        private void HueSlider_ValueChanged(object sender, ValueChangedEventArgs e)
        {
            float hueAdjust = (float)hueSlider.Value;
            float saturationAdjust = (float)Math.Pow(2, saturationSlider.Value);
            float luminosityAdjust = (float)Math.Pow(2, luminositySlider.Value);
            PETransferPixels(hueAdjust, saturationAdjust, luminosityAdjust);
            skview.InvalidateSurface();
        }


        /// <summary>
        /// Rewrites adjustbit from rotatebit pixel by pixel, assuming 4 bytes per pixel and no row
        /// padding in both bitmaps; any other colour type leaves srcColor as default and writes
        /// nothing, so dstPixels stops advancing and later pixels shift.
        /// </summary>
        unsafe void PETransferPixels(float hueAdjust, float saturationAdjust, float luminosityAdjust)
        {
            byte* srcPixels = (byte*)rotatebit.GetPixels().ToPointer();
            byte* dstPixels = (byte*)adjustbit.GetPixels().ToPointer();

            int width = rotatebit.Width;
            int height = rotatebit.Height;

            SKColorType srcColorType = rotatebit.ColorType;
            SKColorType dstColorType = adjustbit.ColorType;

            // Setting ad makes the paint handler draw adjustbit instead of rotatebit until Done or
            // Cancel resets it.
            ad = 1;


            for (int row = 0; row < height; row++)
            {
                for (int col = 0; col < width; col++)
                {
                    // Source pixel bytes
                    byte byte0 = *srcPixels++;
                    byte byte1 = *srcPixels++;
                    byte byte2 = *srcPixels++;
                    byte byte3 = *srcPixels++;

                    // Convert to SKColor value
                    SKColor srcColor = default(SKColor);

                    if (srcColorType == SKColorType.Rgba8888)
                    {
                        srcColor = new SKColor(byte0, byte1, byte2, byte3);
                    }
                    else if (srcColorType == SKColorType.Bgra8888)
                    {
                        srcColor = new SKColor(byte2, byte1, byte0, byte3);
                    }

                    // Convert to HSL
                    srcColor.ToHsl(out float h, out float s, out float l);

                    // Modify with adjustment factors
                    h = (h + hueAdjust) % 360;
                    // Saturation and luminosity are percentages, so scaled values are clamped to
                    // 0–100. For example, factor 2 turns s=40 into 80 and s=60 into 120, which
                    // clamps to 100. Hue wraps with % 360, so 300 + 90 gives 30.
                    s = Math.Max(0, Math.Min(100, saturationAdjust * s));
                    l = Math.Max(0, Math.Min(100, luminosityAdjust * l));

                    // Convert back to packed color value
                    var dstColor = SKColor.FromHsl(h, s, l);

                    // The bytes are written in the order the destination colour type stores them,
                    // which can differ from the source's order.
                    if (dstColorType == SKColorType.Rgba8888)
                    {
                        *dstPixels++ = dstColor.Red;
                        *dstPixels++ = dstColor.Green;
                        *dstPixels++ = dstColor.Blue;
                        *dstPixels++ = dstColor.Alpha;
                    }
                    else if (dstColorType == SKColorType.Bgra8888)
                    {
                        *dstPixels++ = dstColor.Blue;
                        *dstPixels++ = dstColor.Green;
                        *dstPixels++ = dstColor.Red;
                        *dstPixels++ = dstColor.Alpha;
                    }
                }
            }
        }

        private void BtnSave_Clicked(object sender, EventArgs e)
        {
            PEsave();

        }


        /// <summary>
        /// Shared by the four filter buttons. Each press reloads filterbit from donebit, so filters
        /// replace each other instead of stacking.
        /// </summary>
        private void Btnorg_Clicked(object sender, EventArgs e)
        {
            fil = "filter";

            donebit.CopyTo(filterbit);

            if (sender == btnorg)
            {

                ApplyPEFilter("org");

            }
            else if (sender == btnneg)
            {

                ApplyPEFilter("Negative");
            }
            else if (sender == btnbright)
            {

                ApplyPEFilter("Brightness");
            }
            else
            {
                // Every other sender, meaning the remaining filter button, gets the "BLACK"
                // matrix.
                ApplyPEFilter("BLACK");

            }
        }

        /// <summary>
        /// The colour matrix is looked up by name in PEColorMatrix, and the pixels of filterbit
        /// change in place.
        /// </summary>
        public void ApplyPEFilter(string filter)
        {

            SKCanvas skcanvas = new SKCanvas(filterbit);

            using (var darkPaint = new SKPaint())
            {
                darkPaint.ColorFilter = SKColorFilter.CreateColorMatrix(PEColorMatrix.GetColorMatrix(filter));

                // Draws filterbit onto itself through the colour matrix paint, which changes the
                // pixels in place.
                skcanvas.DrawBitmap(filterbit, new SKPoint(0, 0), darkPaint);
            }
            skcanvas.Dispose();

            // Repaints so the paint handler, which sees fil == "filter", shows the new preview.
            skview.InvalidateSurface();
        }



        /// <summary>
        /// Shared by the rotate, flip, filter and adjust buttons. It hides the main options, shows
        /// Done/Cancel and reveals only the controls for the chosen tool.
        /// </summary>
        private void Btnrotate_Clicked(object sender, EventArgs e)
        {
            sklSave.IsVisible = false;

            ad = 0;

            SLoption.IsVisible = false;
            skldone.IsVisible = true;
            btndone.IsVisible = true;
            btncancel.IsVisible = true;

            if (sender == btnrotate)
            {
                angle = 0;
                option = "Rotate";

                SLSoption.IsVisible = true;
                btnsrotate.IsVisible = true;
                btnhflip.IsVisible = false;
                btnvflip.IsVisible = false;

                btnbw.IsVisible = false;
                btnbright.IsVisible = false;
                btnneg.IsVisible = false;
                btnorg.IsVisible = false;
            }
            else if (sender == btnflip)
            {
                option = "Flip";

                SLSoption.IsVisible = true;
                btnsrotate.IsVisible = false;
                btnhflip.IsVisible = true;
                btnvflip.IsVisible = true;

                btnbw.IsVisible = false;
                btnbright.IsVisible = false;
                btnneg.IsVisible = false;
                btnorg.IsVisible = false;
            }
            else if (sender == btnfilter)
            {

                // A new empty bitmap. Btnorg_Clicked fills it from donebit before any filter is
                // drawn.
                filterbit = new SKBitmap();
                option = "Filter";

                SLSoption.IsVisible = true;
                btnsrotate.IsVisible = false;
                btnhflip.IsVisible = false;
                btnvflip.IsVisible = false;

                btnbw.IsVisible = true;
                btnbright.IsVisible = true;
                btnneg.IsVisible = true;
                btnorg.IsVisible = true;

            }
            else if (sender == btnadjust)
            {
                option = "Adjust";
                // A copy of rotatebit gives PETransferPixels a destination with matching
                // dimensions, and keeps the picture as it was when Done follows no slide.
                adjustbit = rotatebit.Copy();

                SLSoption.IsVisible = false;
                SLSAdjust.IsVisible = true;
            }

           
        }

        /// <summary>
        /// Steps in 90° turns: 90, 180, 270, 360. At 360 the next press resets to 0 and adds 90,
        /// giving 90 again.
        /// </summary>
        private void Btnsrotate_Clicked(object sender, EventArgs e)
        {

            if (angle == 360) angle = 0;
                angle = angle + 90;


            // The turn is rebuilt from donebit at the full angle instead of turning the current
            // rotatebit again, so repeated presses do not resample the image each time.
            PErotate(angle);
            skview.InvalidateSurface();
        }

        /// <summary>
        /// Mirrors rotatebit into a new bitmap of the same size. Scale(-1, 1, w/2, 0) reflects
        /// about the vertical centre line and Scale(1, -1, 0, h/2) about the horizontal one.
        /// </summary>
        private void Btnhflip_Clicked(object sender, EventArgs e)
        {
            SKBitmap flipbit = new SKBitmap(rotatebit.Width,rotatebit.Height, false);

            if (sender == btnhflip)
            {
                using (var bmpCanvas = new SKCanvas(flipbit))
                {


                    bmpCanvas.Clear();

                    bmpCanvas.Scale(-1, 1, rotatebit.Width / 2f, 0);

                    bmpCanvas.DrawBitmap(rotatebit, new SKPoint(0, 0));
                }

                // Records the horizontal flip so PErotate can repeat it on donebit until Done or
                // Cancel resets scal.
                scal = 1;
            }
            else
            {
                using (var bmpCanvas = new SKCanvas(flipbit))
                {


                    bmpCanvas.Clear();

                    bmpCanvas.Scale(1, -1, 0, rotatebit.Height / 2f);

                    bmpCanvas.DrawBitmap(rotatebit, new SKPoint(0, 0));
                }
                scal = 2;
            }
            // The flipped copy becomes the working image, so a second flip acts on the first
            // flip's result.
            rotatebit = flipbit;

            skview.InvalidateSurface();
        }

        /// <summary>
        /// Sizes the output to the rotated bounding box. For a 400x300 image at 90°, sin is 1 and
        /// cos is about 0, so the output is 300x400. At 45° both are about 0.7071, and 0.7071·700
        /// truncates to 494x494.
        /// </summary>
        private void PErotate(double angle)
        {
            double radians = (Math.PI * angle) / 180;
           
            float sin = (float)Math.Abs(Math.Sin(radians));
            float cos = (float)Math.Abs(Math.Cos(radians));

            int originalWidth = donebit.Width;
            int originalHeight = donebit.Height;

            int newWidth = (int)((cos * originalWidth) + (sin * originalHeight));
            int newHeight = (int)((cos * originalHeight) + (sin * originalWidth));


                rotatebit = new SKBitmap(newWidth, newHeight, false);

                using (SKCanvas skcanvas = new SKCanvas(rotatebit))
                {
                    // Corners that the rotated image does not cover stay LightPink.
                    skcanvas.Clear(SKColors.LightPink);

                    // Moving the origin to the new centre, rotating, then stepping back by half
                    // the source size places the source's centre on the output's centre.
                    skcanvas.Translate(newWidth / 2f, newHeight / 2f);
                    skcanvas.RotateDegrees((float)angle);
                    skcanvas.Translate(-(originalWidth) / 2f, -(originalHeight) / 2f);
                    // scal records a flip not yet in donebit; 1 is horizontal, 2 is vertical. Done and
                    // Cancel reset it, so a rotation never applies a flip twice.
                    if (scal == 1)
                    {
                        skcanvas.Scale(-1, 1, donebit.Width / 2f, 0);
                    }

                    if(scal == 2)
                    {
                        skcanvas.Scale(1, -1, 0, donebit.Height / 2f);
                    }

                    skcanvas.DrawBitmap(donebit, new SKPoint(0, 0));
                }

           

        }

        /// <summary>
        /// Encodes donebit, not rotatebit, so a preview that has not been committed with Done is
        /// not saved.
        /// </summary>
        private async void PEsave()
        {
            // Photo output format
            SKEncodedImageFormat format = SKEncodedImageFormat.Jpeg;

            // Encoding quality
            int quality = 100;


            using (MemoryStream memStream = new MemoryStream())
            using (SKManagedWStream wstream = new SKManagedWStream(memStream))
            {

                donebit.Encode(wstream, format, quality);

                byte[] data = memStream.ToArray();

                if (data != null && data.Length > 0)
                {
                    // Using Ticks gives each save a different filename.
                    string filename = "IMG_" + DateTime.Now.Ticks.ToString() + ".jpg";

                    // The platform implementation of IPicEditorLibrary writes the bytes into the
                    // "Picedit" folder and reports success as a bool.
                    var status = await DependencyService.Get<IPicEditorLibrary>(DependencyFetchTarget.GlobalInstance).SavePhotoAsync(data, "Picedit", filename);

                    if (status)
                    {
                        // The alert is started without waiting so that the page can return to the
                        // root at once. On failure nothing is shown and the page stays open.
                        _ = DisplayAlert("Save", "Image Save Successfully", "Ok");

                        await Navigation.PopToRootAsync();
                    }

                }
            }

        }

        /// <summary>
        /// With unsaved edits, returns true so the page stays while the prompt, which is
        /// asynchronous, asks to save; otherwise returns false and the page closes.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            base.OnBackButtonPressed();
            // Starts the prompt without waiting for it, because this method must return its bool
            // right away.
            OnPEAlertYesNo();

            return don > 0;
        }

        /// <summary>
        /// Does nothing when don is 0. Otherwise, Yes runs PEsave, which leaves the page only if
        /// the save succeeds, and No pops this page.
        /// </summary>
        private async void OnPEAlertYesNo()
        {
            if (don > 0)
            {
                bool answer = await DisplayAlert("Save?", "Would you like to Save this Photo", "Yes", "No");

                if (answer == true)
                {
                    PEsave();
                }
                else
                {
                    await Navigation.PopAsync();
                }
            }
        }

    }
}
