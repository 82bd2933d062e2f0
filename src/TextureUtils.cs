/*
 * Texture helpers for a bilinear rescale, a rectangular crop, a centered square crop built on that
 * crop, and a 90-degree rotation. Each builds a new texture without mipmaps, copies pixels into it
 * and calls Apply to upload them, leaving the source unchanged.
 */
using UnityEngine;

public static class TextureUtils {
    public static Texture2D ScaleTexture(Texture2D source, int targetWidth, int targetHeight) {
        if (source == null) {
            // A null source yields a blank texture of the target size rather than an error.
            return new Texture2D(targetWidth, targetHeight);
        }

        DgLog.Log(string.Format("<color=brown>[Texture Utils]</color> (Scaling) source size h:{0} w:{1}", source.height, source.width));
        Texture2D result = new Texture2D(targetWidth, targetHeight, source.format, false);
        result.filterMode = source.filterMode;

        for (int i = 0; i < result.height; ++i) {
            for (int j = 0; j < result.width; ++j) {
                // Sampling uses j/width, so for a width of 4 the u values are 0, 0.25, 0.5 and
                // 0.75, and the far edge is never sampled exactly.
                Color newColor = source.GetPixelBilinear(((float)j / (float)result.width), (float)i / (float)result.height);
                result.SetPixel(j, i, newColor);
            }
        }

        result.Apply();
        DgLog.Log(string.Format("<color=brown>[Texture Utils]</color> (Scaling) result size h:{0} w:{1}", result.height, result.width));
        return result;
    }

    public static Texture2D CutTexture(Texture2D source, int x, int y, int targetWidth, int targetHeight) {
        DgLog.Log(string.Format("<color=brown>[Texture Utils]</color> (Cutting) source size h:{0} w:{1}", source.height, source.width));
        // The rectangle must fit inside the source, or GetPixels throws.
        Color[] cutPixels = source.GetPixels(x, y, targetWidth, targetHeight);
        Texture2D result = new Texture2D(targetWidth, targetHeight, source.format, false);
        result.filterMode = source.filterMode;
        result.SetPixels(cutPixels);
        result.Apply();
        DgLog.Log(string.Format("<color=brown>[Texture Utils]</color> (Cutting) result size h:{0} w:{1}", result.height, result.width));
        return result;
    }

    public static Texture2D CutTextureToSquare(Texture2D source) {
        int wOffset = 0;
        int hOffset = 0;
        int targetSize;

        if (source.width > source.height) {
            // For 800x600, wOffset is 100 and the square is 600 wide. An odd difference rounds
            // down, leaving the extra column on the right.
            wOffset = (source.width - source.height) / 2;
            targetSize = source.height;
        } else {
            hOffset = (source.height - source.width) / 2;
            targetSize = source.width;
        }

        return CutTexture(source, wOffset, hOffset, targetSize, targetSize);
    }

    public static Texture2D RotateTexture(Texture2D source) {
        Texture2D rotatedImage = new Texture2D(source.height, source.width, source.format, false);
        Color32[] data = source.GetPixels32(0);
        data = RotateTextureGrid(data, source.width, source.height);
        rotatedImage.SetPixels32(data);
        rotatedImage.Apply();
        return rotatedImage;
    }

    /// <summary>
    /// Unity pixel arrays run row by row from the bottom left. Each source (x, y) lands at column
    /// height-1-y of row x in a grid that is height pixels wide. The bottom-left pixel therefore
    /// ends at the bottom right, and the image turns 90 degrees counter-clockwise.
    /// </summary>
    static Color32[] RotateTextureGrid(Color32[] source, int width, int height) {
        Color32[] output = new Color32[width * height];

        for (int y = 0; y < height; y++) {
            for (int x = 0; x < width; x++) {
                output[(height - 1 - y) + x * height] = source[x + y * width];
            }
        }

        return output;
    }
}
