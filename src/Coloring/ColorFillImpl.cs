/*
 * Fill that returns one fixed color for any ratio or pixel; index and pressure are ignored.
 */
using UnityEngine;

namespace ArtColoringBook.Coloring {
    public class ColorFillImpl : FillImpl {
        protected Color color;

        public ColorFillImpl(Color clr) {
            color = clr;
        }

        public Color Evaluate() {
            return color;
        }

        public Color Evaluate(float ratio) {
            return Evaluate();
        }

        /// <summary>
        /// Equal only when the other fill holds the same color value.
        /// </summary>
        public bool IsEqual(FillImpl impl) {
            var other = (ColorFillImpl)impl;
            return other != null && other.color == this.color;
        }

        public Color Evaluate(int x, int y) {
            return Evaluate();
        }

        public void SetIndex(int index, Vector2 hit) { /*emtpy*/ }

        public void SetPressure(float pressure) { /*emtpy*/ }
    }
}
