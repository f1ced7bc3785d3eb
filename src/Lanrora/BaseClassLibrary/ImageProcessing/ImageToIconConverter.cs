/*
 * Declares icon conversion from either a file path, which returns a string, or a stream whose
 * ImageType the caller states.
 */
using Lanrora.BaseClassLibrary.IO;
using System;
using System.Drawing.Imaging;
using System.IO;
using Lanrora.Logger;

namespace Lanrora.BaseClassLibrary.ImageProcessing
{
    public enum ImageType { Svg, Png }

    public interface IImageToIconConverter
    {
        string Convert(string inputPath);
        void Convert(System.IO.Stream inputStream, ImageType imageType, string outputPath);
    }
}
