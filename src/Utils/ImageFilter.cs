/*
 * Turns one region of a label image into a smoothed mask on a worker thread. Pixels equal to the
 * id become 1 and all others 0; the mask is blurred with LFFilter's LF20 kernel and flattened back
 * into output, and SetReady then signals a polling caller.
 */
using UnityEngine;
using ArtColoringBook.Utils.Loading;

namespace ArtColoringBook.Utils
{
    public class ImageFilter : TheadAction
    {
        protected int[] input;
        protected int w;
        protected int h;
        protected int ind;
        protected float[] output;

        public ImageFilter(int[] image, int width, int height, int id = -1)
        {
            input = image;
            w = width;
            h = height;
            ind = id;
        }

        public override void Do()
        {
            if (output == null || output.Length < w * h)
            {
                output = new float[w * h];
            }

            float[][] image = new float[w][];
            for (int i = 0; i < w; i++)
            {
                image[i] = new float[h];
                for (int j = 0; j < h; j++)
                {
                    // Row-major index: i is x and j is y, so pixel (2, 1) in a width-10 image is
                    // input[12].
                    image[i][j] = input[i + j * w] == ind ? 1 : 0;
                }
            }
            LFFilter filter = new LFFilter();
            image = filter.ApplyMask(image, filter.LF20);
            for (int i = 0; i < w; i++)
            {
                for (int j = 0; j < h; j++)
                {
                    output[i + j * w] = image[i][j];
                }
            }

            SetReady();
            
        }

        public float[] GetResult()
        {
            return output;
        }

    }
}
