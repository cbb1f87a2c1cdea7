namespace MediaBrowser
{
    using ZAP.Core;
    using ZAP.Gizmos;


    using ZAP.Graphics;

    /// <summary>
    /// Defines a Gizmo for displaying images for flick
    /// photos.
    /// </summary>
    public class PhotoCacheGizmo : ImageCacheGizmo
    {
        public PhotoCacheGizmo()
            : base()
        {
            // This value has to be set or we will see the thumbnails.
            this.ImageScale = Scale.None;
        }

        /// <summary>
        /// Part way around both the CacheGizmo/ImgageGizmo cycle... couldn't find a
        /// better way to figure otu which one we needed to go with when loading
        /// regular photo instead of thumbnails... Is there any way to derive the
        /// type of the photo?  We will at least want to know if it is a video and
        /// an autorotate photo, or if it will requires landscape/protrait scaling
        /// </summary>
        public override ZString URL
        {
            set
            {
                // This value has to be set or we will see the thumbnails.
                this.ImageScale = Scale.None;

                // Don't forget to call the base class method.
                base.URL = value;
            }
        }

        public override void SetImage(ZImage img, int fade)
        {
            if (this.ImageScale == Scale.None
                && img != null
                && img.Valid)
            {
                // Images that already fit are displayed as they are, without rotation.
                if (img.Width > this.Width || img.Height > this.Height)
                {
                    // Get best fit of the image parameters based on image size and target size
                    int Height;
                    int Width;
                    int Rotation;

                    // Only the returned rotation is used; the computed height and width are
                    // discarded.
                    GetBestFitParams(img.Height, img.Width, this.Height, this.Width,
                        out Height, out Width, out Rotation);

                    // Switching away from Original means the reload does not take this branch
                    // again, which prevents a loop.
                    this.ImageScale = Scale.Fill;
                    
                    // Set the rotation value because we use this for landscape/portrait scaling
                    this.Rotation = Rotation;
                    
                    // Call Reload instead of SetImage because the info for the
                    // image will be lost after we rescale the image
                    this.Reload();

                    // Don't forget to return out or we'll go around and over
                    // scale the image.
                    return;
                }
            }

            // Reached for images that fit, for Fit-scale reloads, and for null or invalid images.
            base.SetImage(img, fade);
        }

          /// <summary>
          /// Match scaling values based on image and target dimensions
          /// </summary>
          /// <param name="imgHeight">
          /// A <see cref="System.Int32"/>
          /// </param>
          /// <param name="imgWidth">
          /// A <see cref="System.Int32"/>
          /// </param>
          /// <param name="Height">
          /// A <see cref="System.Int32"/>
          /// </param>
          /// <param name="Width">
          /// A <see cref="System.Int32"/>
          /// </param>
          /// <param name="h">
          /// A <see cref="System.Int32"/>
          /// </param>
          /// <param name="w">
          /// A <see cref="System.Int32"/>
          /// </param>
          /// <param name="r">
          /// A <see cref="System.Int32"/>
          /// </param>
          private void GetBestFitParams(int imgHeight, int imgWidth, int Height, int Width,
                                        out int h, out int w, out int r)
          {
              //Initialize these values before we start working arrgh argh arg.
              w = Width;
              h = Height;
              // Zero rotation unless a landscape image needs turning to fit.
              r = 0;

              // Set to false if we don't want to rotate images
              bool rot = true;

              // Initialize our scale values
              int ImgWidth = imgWidth;
              int ImgHeight = imgHeight;

              // No need for funny business if the image is smaller
              if (ImgWidth <= w && ImgHeight <= h)
              {
                  w = ImgWidth;
                  h = ImgHeight;
              }
              else
              {
                  // Check if we're doing rotations
                  if (rot && ImgWidth > ImgHeight)
                  {
                      // Landscape images are turned 90 degrees and their width and height swapped,
                      // so a 400x300 image is treated as 300x400.
                      r = 90;
                      ImgWidth = imgHeight;
                      ImgHeight = imgWidth;
                  }

                  // Simple scaling width
                  if (ImgWidth > ImgHeight)
                  {
                      // Cannot run while rot is true, since rotation leaves width no greater than
                      // height.
                      h = (ImgHeight * Width) / ImgWidth;
                  }
                  else
                  {
                      // Scale the portrait oriented picture to the output area

                      // image ratio = height / width
                      // output ratio = height / width
                      if ((ImgHeight * 1000) / ImgWidth > h * 1000 / w)
                      {
                          // can limit by the image width
                          h = ImgHeight * Width / ImgWidth;
                      }
                      else
                      {
                          // can limit by the image height
                          w = ImgWidth * Height / ImgHeight;
                      }

                      // Percentage of the target area; above 133, meaning more than a third larger
                      // than the target, the other limit is used instead.
                      if ((w * h * 100) / (Width * Height) > 133)
                      {
                          // the area is too large - limit by height context
                          if ((ImgHeight * 1000 / ImgWidth) > h * 1000 / w)
                          {
                              // can limit by the image height
                              w = ImgWidth * Height / ImgHeight;
                              h = Height;
                          }
                          else
                          {
                              // can limit by image width
                              h = ImgHeight * Width / ImgWidth;
                              w = Width;
                          }
                      }
                  }
              }

              // Don't hand back negative dimensions
              if (h < 0 && w < 0)
              {
                  // Only when both are negative; a single negative dimension is returned
                  // unchanged.
                  w = 0;
                  h = 0;
              }
          }
    }
}
