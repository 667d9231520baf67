/*
 * Smooths 2D float arrays with normalized kernels, mirroring coordinates at the edges. Each Mask
 * precomputes the sum of its weights, and ApplyMask divides each weighted total by it, so a
 * uniform area keeps its value.
 */
using UnityEngine;
namespace ArtColoringBook.Utils
{
    public class LFFilter
    {
        public Mask LF20 = new Mask(new float[][] { new float[] { 1, 6, 1 }, new float[] { 6, 36, 6 }, new float[] { 1, 6, 1 } });
        public Mask LF30 = new Mask(new float[][] { new float[] { 1, 4, 1 }, new float[] { 4, 16, 4 }, new float[] { 1, 4, 1 } });
        public Mask LF40 = new Mask(new float[][] {   new float[] {1, 76, 230, 76, 1 },
                                                    new float[] { 76, 5776, 17480, 5776, 76 },
                                                    new float[] { 230, 17480, 52900, 17480, 230 },
                                                    new float[] { 76, 5776, 17480, 5776, 76 },
                                                    new float[] { 1, 76, 230, 76, 1 }});
        


        public class Mask
        {
            public float[][] values;
            /// <summary>
            /// Example: LF20's weights add to 64, so an all-ones region stays 1 after filtering.
            /// </summary>
            public float sum;

            public Mask(float[][] inputValues)
            {
                values = inputValues;
                sum = 0;
                for(int i = 0; i < values.Length; i++)
                {
                    for(int j = 0; j < values[i].Length; j++)
                    {
                        sum += values[i][j];
                    }
                }
            }
        }

        public float ApplyMask(float[][] input, int i, int j, Mask mask)
        {
            // The half size is 1 for a 3x3 mask and 2 for a 5x5 mask, which centres the kernel on
            // the pixel.
            int halfCol = (int)Mathf.Floor(mask.values.Length / 2);
            int halfRow = 0;
            float total = 0f;
            for(int mI = 0; mI < mask.values.Length; mI++)
            {
                halfRow = (int)Mathf.Floor(mask.values[mI].Length / 2);
                for (int mJ = 0; mJ < mask.values[mI].Length; mJ++)
                {
                    // Offsets run from -half to +half around (i, j); the subtraction flips the
                    // kernel, which makes no difference for these symmetric masks.
                    total += GetValue(input, i - (mI - halfCol), j - (mJ - halfRow)) * mask.values[mI][mJ];
                }
            }

            // A zero-sum mask returns the raw weighted total.
            return mask.sum == 0? total : total / mask.sum;
        }

        public float[][] ApplyMask(float[][] input, Mask mask)
        {
            // Builds a new array of the same shape, so every pixel is filtered from the unmodified
            // input.
            float[][] result = new float[input.Length][];
            for (int i = 0; i < input.Length; i++)
            {
                result[i] = new float[input[i].Length];
                for (int j = 0; j < input[i].Length; j++)
                {
                    result[i][j] = ApplyMask(input, i, j, mask);
                }
            }
            return result;
        }

        /// <summary>
        /// Reflects out-of-range indices across the border without repeating the edge pixel: with
        /// length 5, -1 reads index 1 and 5 reads 2*4-5 = 3.
        /// </summary>
        private float GetValue(float[][] image, int i, int j)
        {
            if (i < 0)
            {
                i = -i;
            }
            if(i >= image.Length)
            {
                i = 2 * (image.Length - 1) - i;
            }

            if (j < 0)
            {
                j = -j;
            }
            if (j >= image[i].Length)
            {
                j = 2 * (image[i].Length - 1) - j;
            }
            return image[i][j];
        }
    }
}
