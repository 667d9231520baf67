/*
 * Tests MapBuilder on one small run-length map that Sample loads fresh for each test, so no fill
 * state carries over between tests. Loading expands value and length pairs into a row-major array
 * and counts the pixels of each zone. The other tests read that array back by point. They check
 * zone lookup, border tests, whole-zone marks, and fill records kept per zone, which can be set or
 * cleared either by a point inside the zone or by the zone number.
 */
using ArtColoringBook.Coloring;
using ArtColoringBook.JSON;
using UnityEngine;
using Xunit;

namespace ArtColoringBook.Tests
{
    public class MapBuilderTests
    {
        /// <summary>
        /// A 4x2 map from the runs [0,2, 3,3, 5,1, 3,2]:
        /// bottom row (y = 0) 0 0 3 3, top row (y = 1) 3 5 3 3.
        /// </summary>
        private static MapBuilder Sample()
        {
            MapBuilder builder = new MapBuilder();
            // The run lengths add up to 2 + 3 + 1 + 2 = 8, which matches width 4 times height 2.
            builder.Load(new Map { map = new[] { 0, 2, 3, 3, 5, 1, 3, 2 }, width = 4, height = 2 });
            return builder;
        }

        [Fact]
        public void Load_ExpandsRunsAndCountsEachZoneOverAllItsRuns()
        {
            MapBuilder builder = Sample();

            // Row-major order puts indices 0 to 3 on the bottom row and 4 to 7 on the top row.
            Assert.Equal(new[] { 0, 0, 3, 3, 3, 5, 3, 3 }, builder.map.map);
            // GetMax gives the highest zone number, 5, not the number of distinct zones (three).
            Assert.Equal(5, builder.GetMax());
            Assert.Equal(2, builder.GetZoneCount(0));
            // Zone 3 is split over two runs, and its count adds them: 3 + 2 = 5.
            Assert.Equal(5, builder.GetZoneCount(3));
            Assert.Equal(1, builder.GetZoneCount(5));
            // A zone number with no pixels counts as 0; asking for it does not fail.
            Assert.Equal(0, builder.GetZoneCount(4));
        }

        [Fact]
        public void GetZoneMark_ReadsIndexXPlusYTimesWidth_AndGivesTheBorderZoneOutside()
        {
            MapBuilder builder = Sample();

            // The point (1, 1) gives index 1 + 1 * 4 = 5, which holds zone 5.
            Assert.Equal(5, builder.GetZoneMark(1, 1));
            Assert.Equal(0, builder.GetZoneMark(1, 0));
            Assert.Equal(3, builder.GetZoneMark(3, 0));
            // Without a check against width, (4, 0) would read index 4, the first top-row pixel,
            // which holds zone 3. Getting 0 shows that x is range-checked on its own.
            Assert.Equal(0, builder.GetZoneMark(4, 0));
            Assert.Equal(0, builder.GetZoneMark(-1, 1));
            // The point (0, 2) would give index 8, one past the end of the array, and it gets the
            // border zone instead.
            Assert.Equal(0, builder.GetZoneMark(0, 2));
        }

        [Fact]
        public void IsBorder_IsTrueOnZoneZeroAndPastTheMap()
        {
            MapBuilder builder = Sample();

            // (1, 0) is inside the map but holds zone 0, so it counts as border just as points
            // outside the map do.
            Assert.True(builder.IsBorder(1, 0));
            Assert.False(builder.IsBorder(2, 0));
            Assert.False(builder.IsBorder(1, 1));
            Assert.True(builder.IsBorder(5, 0));
            Assert.True(builder.IsBorder(0, 3));
            Assert.True(builder.IsBorder(0, 2));
            // Just off the right and left edges, not the pixel of the next or last row.
            Assert.True(builder.IsBorder(4, 0));
            Assert.True(builder.IsBorder(-1, 1));
        }

        [Fact]
        public void GetZone_MarksEveryPixelOfTheZoneUnderThePoint()
        {
            MapBuilder builder = Sample();

            // (2, 0) is index 2, in zone 3. Marks is a flag per pixel, true at every index holding
            // 3, across both runs.
            MapBuilder.ZoneInfo zone = builder.GetZone(2, 0);
            Assert.Equal(5, zone.count);
            Assert.Equal(new[] { false, false, true, true, true, false, true, true }, zone.marks);

            // A point outside the map gives zero marks and a count of 0, not a full-size array of
            // false flags.
            MapBuilder.ZoneInfo outside = builder.GetZone(9, 9);
            Assert.Equal(0, outside.count);
            Assert.Empty(outside.marks);
        }

        [Fact]
        public void FillAndClearByPoint_RecordTheWholeZone()
        {
            MapBuilder builder = Sample();
            FillType red = new FillType(new Color(1f, 0f, 0f));

            // The second fill's point (8, 0) is off the map, so only zone 3 gets a record.
            builder.Fill(2, 0, red);
            builder.Fill(8, 0, new FillType(new Color(0f, 0f, 1f)));

            // (0, 1) is index 4, also in zone 3, so it returns the very FillType object stored by
            // the fill at (2, 0).
            Assert.Same(red, builder.GetFillType(0, 1));
            Assert.Null(builder.GetFillType(1, 1));
            Assert.Single(builder.GetFilling());

            // (3, 1) is index 7, in zone 3's second run, and clearing it removes the record for
            // the whole zone.
            builder.Clear(3, 1);
            Assert.Null(builder.GetFillType(2, 0));
            Assert.Empty(builder.GetFilling());
        }

        [Fact]
        public void FillingAgain_ReplacesTheZoneRecord_AndClearEmptiesAll()
        {
            MapBuilder builder = Sample();
            FillType blue = new FillType(new Color(0f, 0f, 1f));

            builder.Fill(3, new FillType(new Color(1f, 0f, 0f)));
            // A second fill of the same zone replaces its record, so the filling still holds two
            // zones, 3 and 5, not three records.
            builder.Fill(3, blue);
            builder.Fill(5, new FillType(new Color(0f, 1f, 0f)));

            Assert.Same(blue, builder.GetFillType(2, 0));
            Assert.Equal(2, builder.GetFilling().Count);

            // Clear without arguments drops every zone's record at once.
            builder.Clear();
            Assert.Null(builder.GetFillType(2, 0));
            Assert.Null(builder.GetFillType(1, 1));
        }
    }
}
