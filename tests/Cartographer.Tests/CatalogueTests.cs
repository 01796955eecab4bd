/*
 * Checks the map catalogue read from XML through Load and MapKeys: how attributes are parsed and
 * defaulted, which broken documents throw, and how a cloned map shares its entries. It also checks
 * that ElementInfo gives each ElementType its own title and description and a 32 px picture.
 */
using System;
using System.Linq;
using System.Xml;
using Xunit;

namespace Cartographer.Tests
{
    public class CatalogueTests : WithCatalogue
    {
        [Fact]
        public void MapsAndElementsAreReadWithBareHexAndTheirDefaults()
        {
            // Offsets and values are bare hex with no 0x; unknown class and type names fall back
            // to defaults, and every child of the root, <other> included, becomes a map.
            Load("<maps><map title='Yard' filename='yard.map' filesize='64'><elements>" +
                 "<element class='vehicle' type='Warthog' offset='1A4' value='E4040303'/>" +
                 "<element class='Gizmo' type='Thing' offset='0' value='7F'/></elements></map>" +
                 "<other><elements/></other>" +
                 "<map filesize='big'><elements/></map></maps>");

            Map yard = MapKeys.Maps[0];
            Assert.Equal(("Yard", "yard.map", 64), (yard.Title, yard.FileName, yard.FileSize));
            Element warthog = yard.Elements[0];
            // 1A4 is 420; E4040303 exceeds int.MaxValue and is kept as its bit pattern, a negative
            // int.
            Assert.Equal((ElementClass.Vehicle, ElementType.Warthog, 0x1A4, unchecked((int)0xE4040303)), (warthog.Class, warthog.Type, warthog.Offset, warthog.Value));
            Element unknown = yard.Elements[1];
            Assert.Equal((ElementClass.Misc, ElementType.Unknown, "Unknown"), (unknown.Class, unknown.Type, unknown.Title));
            Assert.Same(yard.Elements[1], yard.Entries[1].Original);

            // Three maps: the <other> element is read with the default title, file name and size,
            // and a size of "big" reads as 0.
            Assert.Equal(3, MapKeys.Maps.Count);
            Assert.Equal(("Unknown", "Unknown.map", 0), (MapKeys.Maps[1].Title, MapKeys.Maps[1].FileName, MapKeys.Maps[1].FileSize));
            Assert.Equal(0, MapKeys.Maps[2].FileSize);
        }

        /// <summary>
        /// Respectively: a map without elements, an element without an offset, a 0x prefix, and
        /// unclosed XML.
        /// </summary>
        [Theory]
        [InlineData("<maps><map title='No elements'/></maps>", typeof(NullReferenceException))]
        [InlineData("<maps><map><elements><element class='Weapon' type='Pistol' value='1'/></elements></map></maps>", typeof(NullReferenceException))]
        [InlineData("<maps><map><elements><element offset='0x10' value='1'/></elements></map></maps>", typeof(FormatException))]
        [InlineData("<maps><map>", typeof(XmlException))]
        public void ABrokenCatalogueFailsToLoad(string xml, Type failure)
        {
            Assert.Throws(failure, () => Load(xml));
        }

        [Fact]
        public void AClonedMapSharesItsEntriesSoAChangeIsSeenByBoth()
        {
            // The first map needs at least three elements and two entries.
            Map listed = MapKeys.Maps[0];
            Map clone = listed.Clone();
            // The clone has its own Entries list, but the entry objects in it are shared with the
            // listed map.
            Assert.NotSame(listed.Entries, clone.Entries);

            // Changing an entry on the clone marks the listed map Changed and points it at its own
            // Elements[2], so the elements are shared as well.
            clone.Entries[1].Current = clone.Elements[2];
            Assert.True(listed.Changed);
            Assert.Same(listed.Elements[2], listed.Entries[1].Current);

            // Setting Current back to Original clears Changed.
            clone.Entries[1].Current = clone.Entries[1].Original;
            Assert.False(clone.Changed);
        }

        [Fact]
        public void EveryElementTypeHasItsOwnTitleAndDescriptionAndThePlaceholderPicture()
        {
            var types = Enum.GetValues(typeof(ElementType)).Cast<ElementType>().ToList();
            // Comparing distinct counts with the number of types shows that no two types share a
            // title or a description.
            Assert.Equal(types.Count, types.Select(ElementInfo.GetTitle).Distinct().Count());
            Assert.Equal(types.Count, types.Select(ElementInfo.GetDescription).Distinct().Count());
            Assert.All(types, t => Assert.Equal(new System.Drawing.Size(32, 32), ElementInfo.GetImage(t).Size));
        }
    }
}
