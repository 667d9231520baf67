/*
 * Pack asset that holds gradients, plus one main gradient kept apart from the list.
 */
using UnityEngine;

namespace ArtColoringBook.Assets {
    public class GradientPackAsset : PackAsset {
        public Gradient mainGradient;
        public Gradient[] gradients;
    }
}
