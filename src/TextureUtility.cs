/*
 * Provides Texture2D helpers for downscaling within a size limit, centred square cropping, copying
 * rectangles between textures, filling with one colour and multiplying colours. The pixel-writing
 * helpers only call SetPixel or SetPixels, so callers decide when changes are uploaded.
 */
using UnityEngine;

public static class TextureUtility
{
    /// <summary>
    /// Returns the input unchanged when both sides already fit within maxSize; otherwise the longer
    /// side becomes maxSize.
    /// </summary>
    public static Texture2D RescaleAndKeepAspect(Texture2D tex, int maxSize)
    {
        if (tex.width > maxSize || tex.height > maxSize)
        {
            float aspect = (float)tex.width / (float)tex.height;

            // For 2000x1000 and maxSize 512, aspect is 2, giving 512x256; for 1000x2000, aspect
            // 0.5 gives 256x512; a square gives maxSize on both sides.
            int width = aspect > 1 ? maxSize : (int)(maxSize * aspect);
            int height = aspect > 1 ? (int)(maxSize / aspect) : maxSize;

            return TextureScale.Bilinear(tex, width, height);
        }
        return tex;
    }

    /// <summary>
    /// Cuts a centred square whose side is the shorter edge times scale; for 300x200 at scale 1 the
    /// side is 200 and x0 is 50.
    /// </summary>
    public static Texture2D CropTexture(Texture2D tex, float scale = 1)
    {
        int size = (int)(Mathf.Min(tex.width, tex.height) * scale);

        // Returns the original object, not a copy, when it is already the target square.
        if (tex.width == size && tex.height == size)
            return tex;

        Texture2D newTex = new Texture2D(size, size, tex.format, false);
        newTex.name = tex.name;

        int x0 = (tex.width - size) / 2;
        int y0 = (tex.height - size) / 2;
        for (int x = x0; x < x0 + size; x++)
        {
            for (int y = y0; y < y0 + size; y++)
            {
                newTex.SetPixel(x - x0, y - y0, tex.GetPixel(x, y));
            }
        }
        return newTex;
    }

    /// <summary>
    /// Copies a w by h block from src at (x0, y0) to dst at (x1, y1); both rectangles must lie
    /// inside their textures.
    /// </summary>
    public static void BlitTexture(Texture2D src, int x0, int y0, Texture2D dst, int x1, int y1, int w, int h)
    {
        for (int x = 0; x < w; x++)
        {
            for (int y = 0; y < h; y++)
            {
                dst.SetPixel(x + x1, y + y1, src.GetPixel(x + x0, y + y0));
            }
        }
    }

    public static void ClearTexture(Texture2D src, Color color)
    {
        for (int x = 0; x < src.width; x++)
        {
            for (int y = 0; y < src.height; y++)
            {
                src.SetPixel(x, y, color);
            }
        }
    }

    /// <summary>
    /// Multiplies colours per component by pixel index, so src needs at least as many pixels as
    /// dst, ideally the same size.
    /// </summary>
    public static void MulTexture(Texture2D src, Texture2D dst)
    {
        Color[] srcColors = src.GetPixels();
        Color[] dstColors = dst.GetPixels();

        for (int i = 0; i < dstColors.Length; i++)
        {
            dstColors[i] *= srcColors[i];
        }
        dst.SetPixels(dstColors);
    }
}
