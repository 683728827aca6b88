/*
 * Checks that an isoline setup keeps its isolines in one live list view. An isoline whose value
 * changes moves to the end of that list. Removing or clearing an isoline stops its later value
 * changes from reaching the setup.
 */
using System.Collections.Generic;
using DM;
using Xunit;

namespace DM.Tests
{
    public class IsolineTests
    {
        private readonly IIsolineSetupDMFactory mFactory = new IsolineSetupDMFactory();

        private IIsolineDM Isoline(double _value)
        {
            IIsolineDM isoline = mFactory.CreateIsolineDM();
            isoline.Value = _value;
            return isoline;
        }

        [Fact]
        public void SetupKeepsIsolinesAndMovesAChangedOneToTheEnd()
        {
            IIsolineSetupDM setup = mFactory.CreateIsolineSetupDM();
            IIsolineDM low = Isoline(10), middle = Isoline(20), high = Isoline(30);
            // The view is taken before any add, so the asserts below show that this one collection
            // follows later adds, moves, removals and clears.
            var view = setup.IsolinesList;
            setup.AddIsoline(low);
            setup.AddIsoline(middle);
            setup.AddIsoline(high);
            Assert.Equal(new[] { low, middle, high }, view);

            // Changing low from 10 to 25 moves it behind high at 30, so the order follows which
            // isoline changed last, not the size of the values.
            low.Value = 25;
            Assert.Equal(new[] { middle, high, low }, view);

            Assert.True(setup.RemoveIsoline(middle));
            Assert.False(setup.RemoveIsoline(middle));
            middle.Value = 5;
            Assert.Equal(2, setup.Count);
            Assert.Equal(new[] { high, low }, view);

            var changes = new List<string>();
            setup.PropertyChanged += (_s, _e) => changes.Add(_e.PropertyName);
            setup.LiveIsoline = middle;
            // Setting the same live isoline twice raises only one LiveIsoline notification.
            setup.LiveIsoline = middle;
            Assert.Same(middle, setup.LiveIsoline);
            Assert.Equal(new[] { "LiveIsoline" }, changes);

            setup.ClearAllIsolines();
            Assert.Empty(view);
        }

        [Fact]
        public void ClearedIsolineStaysOutWhenItsValueChanges()
        {
            IIsolineSetupDM setup = mFactory.CreateIsolineSetupDM();
            IIsolineDM isoline = Isoline(10);
            setup.AddIsoline(isoline);
            setup.ClearAllIsolines();

            isoline.Value = 20;

            Assert.Equal(0, setup.Count);
        }
    }
}
