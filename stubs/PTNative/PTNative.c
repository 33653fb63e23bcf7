/* Stand-in for PTNative, the game's native stamping library (not in the project): RasterStampTriSIMD, as
   BloodMapUtil declares it, ported from its managed twin BloodMapUtil.RasterStampTriMonoSIMD, the game's own
   statement of the rasteriser. The triangle is walked in 2x2 pixel blocks over its even-aligned bounding box;
   each pixel whose three edge functions are all non-negative takes pixelType in the blood map, whose bytes each
   pack a 2x2 block of 2-bit pixels (bit pair dx + 2*dy), bloodMapResolution bytes a side. Returns whether the
   map changed, which tells the caller to upload it. */
#include <stddef.h>
#include <stdint.h>
#include <string.h>

/* BloodMapUtil.RasterTri, by its explicit field offsets. */
typedef struct
{
    int32_t uvPixelCoord0X, uvPixelCoord0Y, uvPixelCoord1X, uvPixelCoord1Y, uvPixelCoord2X, uvPixelCoord2Y;
    float texCoord0X, texCoord0Y, texCoord1X, texCoord1Y, texCoord2X, texCoord2Y;
    int32_t minX, minY, maxX, maxY;
    int32_t doubleTriArea;
    int32_t triToRasterIn;
} RasterTri;

_Static_assert(offsetof(RasterTri, texCoord0X) == 24, "RasterTri layout");
_Static_assert(offsetof(RasterTri, minX) == 48, "RasterTri layout");
_Static_assert(offsetof(RasterTri, triToRasterIn) == 68, "RasterTri layout");

static int SignBit(float f)
{
    uint32_t u;
    memcpy(&u, &f, sizeof u);
    return (int)(u >> 31);
}

/* BloodMapTexture.SetPixels: the sub-pixels of (x, y)'s 2x2 block whose low mask bit (0x55 pattern) is set. */
static int SetPixels(uint8_t *map, int resolution, int x, int y, int pixel, int mask)
{
    int bpp = resolution * 2;
    if (x < 0 || y < 0 || x >= bpp || y >= bpp)
        return 0;
    uint8_t *at = map + (size_t)(y >> 1) * (size_t)resolution + (size_t)(x >> 1);
    int block = *at;
    for (int k = 0; k < 4; k++)
        if (mask & (1 << (2 * k)))
            block = (block & ~(3 << (2 * k))) | (pixel << (2 * k));
    int changed = *at != (uint8_t)block;
    *at = (uint8_t)block;
    return changed;
}

int RasterStampTriSIMD(const RasterTri *tri, const uint8_t *stamp, int stampWidth, int stampHeight,
                       uint8_t *bloodMap, int bloodMapResolution, int pixelType)
{
    (void)stamp; (void)stampWidth; (void)stampHeight; /* the twin computes its stamp coordinates but writes by coverage */
    if (tri->doubleTriArea <= 0 || bloodMap == NULL || bloodMapResolution <= 0)
        return 0;

    int x0 = tri->minX, y0 = tri->minY, x1 = tri->maxX, y1 = tri->maxY;

    int A01 = tri->uvPixelCoord0Y - tri->uvPixelCoord1Y;
    int B01 = tri->uvPixelCoord1X - tri->uvPixelCoord0X;
    int C01 = tri->uvPixelCoord0X * tri->uvPixelCoord1Y - tri->uvPixelCoord0Y * tri->uvPixelCoord1X;
    int A12 = tri->uvPixelCoord1Y - tri->uvPixelCoord2Y;
    int B12 = tri->uvPixelCoord2X - tri->uvPixelCoord1X;
    int C12 = tri->uvPixelCoord1X * tri->uvPixelCoord2Y - tri->uvPixelCoord1Y * tri->uvPixelCoord2X;
    int A20 = tri->uvPixelCoord2Y - tri->uvPixelCoord0Y;
    int B20 = tri->uvPixelCoord0X - tri->uvPixelCoord2X;
    int C20 = tri->uvPixelCoord2X * tri->uvPixelCoord0Y - tri->uvPixelCoord2Y * tri->uvPixelCoord0X;

    /* Lanes: a 2x2 block, {x0, x0 + 1, x0, x0 + 1} by {y0, y0, y0 + 1, y0 + 1}. */
    float xp[4], yp[4], w0_row[4], w1_row[4], w2_row[4];
    for (int l = 0; l < 4; l++)
    {
        xp[l] = (float)x0 + (float)(l & 1);
        yp[l] = (float)y0 + (float)(l >> 1);
        w0_row[l] = (float)A12 * xp[l] + (float)B12 * yp[l] + (float)C12;
        w1_row[l] = (float)A20 * xp[l] + (float)B20 * yp[l] + (float)C20;
        w2_row[l] = (float)A01 * xp[l] + (float)B01 * yp[l] + (float)C01;
    }

    /* Two pixels a step in x and in y. */
    const float A01s = (float)(A01 * 2), B01s = (float)(B01 * 2);
    const float A12s = (float)(A12 * 2), B12s = (float)(B12 * 2);
    const float A20s = (float)(A20 * 2), B20s = (float)(B20 * 2);

    int changed = 0;
    for (int cy = y0; cy <= y1; cy += 2)
    {
        float w0[4], w1[4], w2[4];
        memcpy(w0, w0_row, sizeof w0); memcpy(w1, w1_row, sizeof w1); memcpy(w2, w2_row, sizeof w2);
        for (int cx = x0; cx <= x1; cx += 2)
        {
            /* A lane is outside when the sign bit of w0 | w1 | w2 is set; pixel bit 2 * lane marks an inside one. */
            int mask = 0, outside = 0;
            for (int l = 0; l < 4; l++)
            {
                if (SignBit(w0[l]) | SignBit(w1[l]) | SignBit(w2[l])) outside++;
                else mask |= 1 << (2 * l);
            }
            if (outside != 4)
                changed |= SetPixels(bloodMap, bloodMapResolution, cx, cy, pixelType, mask & 0x55);
            for (int l = 0; l < 4; l++) { w0[l] += A12s; w1[l] += A20s; w2[l] += A01s; }
        }
        for (int l = 0; l < 4; l++) { w0_row[l] += B12s; w1_row[l] += B20s; w2_row[l] += B01s; }
    }
    return changed;
}
