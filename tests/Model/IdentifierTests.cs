/*
 * Checks the ordering, equality and hashing of CAN, LIN, FlexRay frame and FlexRay PDU identifiers
 * through one generic helper. Each test lists identifiers in their intended sort order. The helper
 * scrambles them, sorts them with CompareTo and expects the list back, then checks that each pair
 * of distinct entries is unequal and ordered and that a copy is equal with the same hash. Other
 * tests check that a CAN identifier built from a datagram takes only its identifying fields, and
 * that the two FlexRay constructor forms never collide.
 */
using System;
using System.Linq;
using torneTec.BusNavigator.Monitoring.DataService.Data;
using Xunit;

namespace Tests.Model
{
    /// <summary>
    /// The static and hierarchical views key rows by these identifiers (equality, hash) and order
    /// groups and the Identifier column by them (CompareTo).
    /// </summary>
    public class IdentifierTests
    {
        /// <summary>
        /// The values are given in their expected order: a shuffled copy sorts back into it, no
        /// two of them are equal, and a copy of each is equal with the same hash.
        /// </summary>
        static void AssertOrderAndEquality<T>(params T[] ordered) where T : IComparable<T>, IEquatable<T>
        {
            // Reversing and then ordering by hash scrambles the input without randomness, so a
            // broken comparison fails the same way on every run.
            T[] sorted = ordered.Reverse().OrderBy(x => x.GetHashCode()).ToArray();
            // Only the comparison drives this sort, so getting the given order back proves
            // CompareTo alone.
            Array.Sort(sorted, (a, b) => a.CompareTo(b));
            Assert.Equal(ordered, sorted);
            for (int i = 0; i < ordered.Length; i++)
            {
                // For a struct T this is a separate copy of the value; Equals is then checked both
                // typed and through the object overload.
                T copy = ordered[i];
                Assert.True(ordered[i].Equals(copy));
                Assert.True(ordered[i].Equals((object)copy));
                Assert.Equal(ordered[i].GetHashCode(), copy.GetHashCode());
                Assert.Equal(0, ordered[i].CompareTo(copy));
                // Each later entry must be unequal to and compare greater than every earlier one,
                // a pairwise check beyond what the sort shows.
                for (int j = i + 1; j < ordered.Length; j++)
                {
                    Assert.False(ordered[i].Equals(ordered[j]), ordered[i] + " equals " + ordered[j]);
                    Assert.True(ordered[j].CompareTo(ordered[i]) > 0);
                }
            }
        }

        [Fact]
        public void CanIdentifiersOrderByIdThenFormatControllerAndDirection()
        {
            // The id decides first, so 0x0ff comes first despite its Extended format; within id
            // 0x100 Standard precedes Extended, then controller 0 precedes 1, then RX precedes TX.
            AssertOrderAndEquality(
                new CAN_Identifier(Direction.TX, 0x0ff, 3, IdFormat.Extended),
                new CAN_Identifier(Direction.TX, 0x100, 0, IdFormat.Standard),
                new CAN_Identifier(Direction.RX, 0x100, 1, IdFormat.Standard),
                new CAN_Identifier(Direction.TX, 0x100, 1, IdFormat.Standard),
                new CAN_Identifier(Direction.RX, 0x100, 0, IdFormat.Extended),
                new CAN_Identifier(Direction.RX, 0x18FEF100, 0, IdFormat.Extended));
        }

        [Fact]
        public void CanIdentifierOfADatagramTakesItsFields()
        {
            var d = new CANDatagram { id = 0x1a3, idFormat = IdFormat.Extended, direction = Direction.RX, controllerID = 1, dataLengthCode = 8 };
            // The copy differs only in length code and timestamp, which are not part of the
            // identifier.
            var other = d;
            other.dataLengthCode = 2;
            other.onlineTimestamp = 5;

            // The ref constructor takes direction, id, controller and format from the datagram.
            Assert.Equal(new CAN_Identifier(Direction.RX, 0x1a3, 1, IdFormat.Extended), new CAN_Identifier(ref d));
            Assert.Equal(new CAN_Identifier(ref d), new CAN_Identifier(ref other));
        }

        [Fact]
        public void LinIdentifiersOrderByIdThenControllerAndDirection()
        {
            // The id decides first, then controller 0 before 1 for id 0x3a, then RX before TX.
            AssertOrderAndEquality(
                new LIN_Identifier(Direction.TX, 0x01, 2),
                new LIN_Identifier(Direction.RX, 0x3a, 0),
                new LIN_Identifier(Direction.TX, 0x3a, 0),
                new LIN_Identifier(Direction.RX, 0x3a, 1),
                new LIN_Identifier(Direction.RX, 0x3b, 0));
        }

        /// <summary>
        /// A frame repeated over cycles has one identifier for all its cycles (repetition and base
        /// cycle); a frame bound to one cycle is told apart by its cycle count.
        /// </summary>
        [Fact]
        public void FlexRayIdentifiersOrderBySlotCycleRepetitionAndChannel()
        {
            // Slot first, then cycle (the base cycle for repeated frames); at the same cycle the
            // single-cycle form precedes the repeated one, and channel A precedes B.
            AssertOrderAndEquality(
                new FLX_Identifier(5, 1, FLXChannel.flxChannelB),
                new FLX_Identifier(12, 0, FLXChannel.flxChannelA),
                new FLX_Identifier(12, 1, FLXChannel.flxChannelA),
                new FLX_Identifier(12, 1, FLXChannel.flxChannelB),
                new FLX_Identifier(12, 4, 1, FLXChannel.flxChannelA),
                new FLX_Identifier(12, 4, 1, FLXChannel.flxChannelB),
                new FLX_Identifier(12, 2, FLXChannel.flxChannelA),
                new FLX_Identifier(12, 4, 2, FLXChannel.flxChannelA),
                new FLX_Identifier(13, 0, FLXChannel.flxChannelA));
        }

        [Theory]
        [InlineData(1, 4)]
        [InlineData(0, 2)]
        public void FlexRayCycleFormIsNotTheRepetitionForm(byte baseCycle, byte repetition)
        {
            // For row (1, 4) the repeated form has base cycle 1 and repetition 4, while the single
            // form is bound to cycle 1; they share slot, cycle and channel yet must differ in
            // equality, order and text.
            var repeated = new FLX_Identifier(12, repetition, baseCycle, FLXChannel.flxChannelA);
            var single = new FLX_Identifier(12, baseCycle, FLXChannel.flxChannelA);

            Assert.Equal(new FLX_Identifier(12, repetition, baseCycle, FLXChannel.flxChannelA), repeated);
            Assert.NotEqual(single, repeated);
            // The single-cycle form sorts before the repeated form with the same base cycle.
            Assert.True(single.CompareTo(repeated) < 0);
            Assert.NotEqual(single.ToString(), repeated.ToString());
        }

        [Fact]
        public void PduIdentifiersOrderByFrameThenIndexTypeAndSubIndex()
        {
            // PDU identifiers sort by frame first: slot 5 precedes slot 12, and the repeated slot
            // 12 frame comes last whatever its index; within one frame index 0 precedes 1, and at
            // index 0 the Static PDU precedes the Mux ones, whose sub index 0 precedes 1.
            var frame = new FLX_Identifier(12, 1, FLXChannel.flxChannelA);
            AssertOrderAndEquality(
                new FLX_PDU_Identifier(new FLX_Identifier(5, 1, FLXChannel.flxChannelA), 3, 0, PDUType.Static),
                new FLX_PDU_Identifier(frame, 0, 0, PDUType.Static),
                new FLX_PDU_Identifier(frame, 0, 0, PDUType.Mux),
                new FLX_PDU_Identifier(frame, 0, 1, PDUType.Mux),
                new FLX_PDU_Identifier(frame, 1, 0, PDUType.Static),
                new FLX_PDU_Identifier(new FLX_Identifier(12, 4, 1, FLXChannel.flxChannelA), 0, 0, PDUType.Static));
        }
    }
}
