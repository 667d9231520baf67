/*
 * Declares an empty Colorator class with no fields or methods.
 */
using ArtColoringBook.Coloring;
using ArtColoringBook.Core;
using ArtColoringBook.Model;
using UnityEngine;

namespace ArtColoringBook.Utils
{
    public class Colorator
    {

    }
}
