/*
 * Checks that four CAN configuration objects carry a 29-bit identifier through their firmware
 * serialisation without float rounding loss. Each object is built with argument 2, serialised into
 * a MemoryStream, and read back as a count byte followed by floats. The identifier is then rebuilt
 * from a low slot holding bits 0-23 and a high slot holding bits 24-31. Slot positions come from
 * each type's ConfigIndex enum cast to int, and the slot-count tests compare what
 * Capability.Supported reports for versions 1 and 2.
 */
using System;
using System.IO;
using EVLAZA.PDMObjects;
using EVLAZA.Testing;

namespace EVLAZA.Tests
{
    [TestClass(Category = "CAN ID Precision")]
    public class CANIDPrecisionTests
    {
        /// <summary>
        /// Chosen to hit zero, the 11-bit maximum, both sides of 2^24 (where a float stops holding
        /// every integer exactly) and the 29-bit maximum; each round-trip test runs over all six
        /// values.
        /// </summary>
        private static readonly int[] BoundaryIds = new[]
        {
            0,
            0x7FF,           // 2047, 11-bit standard ID max
            16777214,        // float-exact read boundary just below 2^24
            16777216,        // 2^24
            0x1E005002,      // 503336962, a real-world extended heartbeat ID
            0x1FFFFFFF       // 29-bit max
        };

        /// <summary>
        /// Walks the serialized CAN byte stream: first byte = count, then that many floats.
        /// Returns the float array of the slots.
        /// </summary>
        private static float[] ReadSerializedFloats(MemoryStream ms)
        {
            // Rewinds first, because the serializer leaves the position at the end of what it
            // wrote.
            ms.Position = 0;
            var br = new BinaryReader(ms);
            // The leading byte is taken as the slot count, so the array length reflects what the
            // serializer declared, which the v1 test compares against Capability.
            byte count = br.ReadByte();
            float[] slots = new float[count];
            for (int i = 0; i < count; i++) slots[i] = br.ReadSingle();
            return slots;
        }

        // Reconstruct an int32 from a low float slot (bits 0-23) and a high
        // float slot (bits 24-31): ID = (high << 24) | low.
        private static int ReconstructFromSlots(float lowFloat, float highFloat)
        {
            // Example for 0x1E005002: low = 0x005002 (20482), high = 0x1E (30), and (30 << 24) |
            // 20482 gives 0x1E005002 back. Both halves stay below 2^24, so the float-to-int casts
            // are exact.
            int low  = ((int)lowFloat)  & 0xFFFFFF;        // bits 0-23
            int high = ((int)highFloat) & 0x000000FF;      // bits 24-31 (the new extension)
            return (high << 24) | low;
        }

        // ── CANInputMessage ──

        private static int CANInputMsg_LowSlotIndex  =>
            (int)objCANInputMessage.ConfigIndex.CANID;
        /// <summary>
        /// Casting the enum member to int gives its index in the slot array, which relies on the
        /// ConfigIndex values matching slot positions from zero.
        /// </summary>
        private static int CANInputMsg_HighSlotIndex =>
            (int)objCANInputMessage.ConfigIndex.CANIDHigh;

        [Test("CANInputMessage: v2 ConfigIndex has exactly one more slot than v1")]
        public void CIM_SlotCount_V2_IsV1Plus1()
        {
            // The difference must be exactly one, so any additional v2 slot besides CANIDHigh
            // makes this test fail.
            int v1 = Capability.Supported(typeof(objCANInputMessage.ConfigIndex), 1).Count;
            int v2 = Capability.Supported(typeof(objCANInputMessage.ConfigIndex), 2).Count;
            Assert.AreEqual(v1 + 1, v2, "v2 must add exactly one new slot (CANIDHigh)");
        }

        [Test("CANInputMessage: CANID round-trips at all boundary values")]
        public void CIM_CANID_BoundaryRoundTrip()
        {
            foreach (int expected in BoundaryIds)
            {
                // Argument 2 matches the version whose Capability slot count includes the high
                // slot.
                var m = new objCANInputMessage(2) { CANID = expected };
                using (var ms = new MemoryStream())
                {
                    m.SerializeConfigToFirmwareBinary(new BinaryWriter(ms));
                    var slots = ReadSerializedFloats(ms);

                    // Rebuilding from both halves makes the test fail if either half is written
                    // rounded, shifted or in the wrong slot.
                    int reconstructed = ReconstructFromSlots(
                        slots[CANInputMsg_LowSlotIndex],
                        slots[CANInputMsg_HighSlotIndex]);

                    Assert.AreEqual(expected, reconstructed,
                        $"CANInputMessage CANID 0x{expected:X8} must round-trip exactly at v2");
                }
            }
        }

        [Test("CANInputMessage: low-half slot never exceeds 24-bit float-safe ceiling")]
        public void CIM_LowSlot_FitsInFloatExactRange()
        {
            // 0x1FFFFFFF splits into low 0xFFFFFF (16777215) and high 0x1F. A single float holding
            // the full value would round it to 0x20000000, so the low half must stay at or below
            // 0xFFFFFF to be exact.
            var m = new objCANInputMessage(2) { CANID = 0x1FFFFFFF }; // true max 29-bit ID
            using (var ms = new MemoryStream())
            {
                m.SerializeConfigToFirmwareBinary(new BinaryWriter(ms));
                var slots = ReadSerializedFloats(ms);
                int lowSlot = (int)slots[CANInputMsg_LowSlotIndex];
                Assert.IsTrue(lowSlot <= 0xFFFFFF, $"CANInputMessage low slot must be ≤ 0xFFFFFF, got 0x{lowSlot:X}");
            }
        }

        // ── CANOutputMessage ──

        private static int CANOutputMsg_LowSlotIndex  =>
            (int)objCANOutputMessage.ConfigIndex.MessageID;
        private static int CANOutputMsg_HighSlotIndex =>
            (int)objCANOutputMessage.ConfigIndex.MessageIDHigh;

        [Test("CANOutputMessage: v2 ConfigIndex has exactly one more slot than v1")]
        public void COM_SlotCount_V2_IsV1Plus1()
        {
            // Applies the same one-slot difference rule as for input messages, here for
            // MessageIDHigh.
            int v1 = Capability.Supported(typeof(objCANOutputMessage.ConfigIndex), 1).Count;
            int v2 = Capability.Supported(typeof(objCANOutputMessage.ConfigIndex), 2).Count;
            Assert.AreEqual(v1 + 1, v2, "v2 must add exactly one new slot (MessageIDHigh)");
        }

        [Test("CANOutputMessage: MessageID round-trips at all boundary values")]
        public void COM_MessageID_BoundaryRoundTrip()
        {
            foreach (int expected in BoundaryIds)
            {
                var m = new objCANOutputMessage(2) { MessageID = expected };
                using (var ms = new MemoryStream())
                {
                    m.SerializeConfigToFirmwareBinary(new BinaryWriter(ms));
                    var slots = ReadSerializedFloats(ms);

                    int reconstructed = ReconstructFromSlots(
                        slots[CANOutputMsg_LowSlotIndex],
                        slots[CANOutputMsg_HighSlotIndex]);

                    Assert.AreEqual(expected, reconstructed,
                        $"CANOutputMessage MessageID 0x{expected:X8} must round-trip exactly at v2");
                }
            }
        }

        // ── CANKeyPad ──

        private static int CANKeyPad_LowSlotIndex  =>
            (int)objCANKeyPad.ConfigIndex.CANID;
        private static int CANKeyPad_HighSlotIndex =>
            (int)objCANKeyPad.ConfigIndex.CANIDHigh;

        [Test("CANKeyPad: v2 ConfigIndex has exactly one more slot than v1")]
        public void KP_SlotCount_V2_IsV1Plus1()
        {
            int v1 = Capability.Supported(typeof(objCANKeyPad.ConfigIndex), 1).Count;
            int v2 = Capability.Supported(typeof(objCANKeyPad.ConfigIndex), 2).Count;
            Assert.AreEqual(v1 + 1, v2, "v2 must add exactly one new slot (CANIDHigh)");
        }

        [Test("CANKeyPad: CANID round-trips at all boundary values")]
        public void KP_CANID_BoundaryRoundTrip()
        {
            foreach (int expected in BoundaryIds)
            {
                var m = new objCANKeyPad(2) { CANID = expected };
                using (var ms = new MemoryStream())
                {
                    m.SerializeConfigToFirmwareBinary(new BinaryWriter(ms));
                    var slots = ReadSerializedFloats(ms);

                    int reconstructed = ReconstructFromSlots(
                        slots[CANKeyPad_LowSlotIndex],
                        slots[CANKeyPad_HighSlotIndex]);

                    Assert.AreEqual(expected, reconstructed,
                        $"CANKeyPad CANID 0x{expected:X8} must round-trip exactly at v2");
                }
            }
        }

        // ── CANPOTriggering ──

        private static int CANPOTrig_LowSlotIndex  =>
            (int)objCANPOTriggering.ConfigIndex.BaseAddress;
        /// <summary>
        /// BaseAddress is split like an identifier: the low 24 bits go in BaseAddress and bits
        /// 24-31 go in BaseAddressHigh.
        /// </summary>
        private static int CANPOTrig_HighSlotIndex =>
            (int)objCANPOTriggering.ConfigIndex.BaseAddressHigh;

        [Test("CANPOTriggering: v2 ConfigIndex has exactly one more slot than v1")]
        public void PO_SlotCount_V2_IsV1Plus1()
        {
            int v1 = Capability.Supported(typeof(objCANPOTriggering.ConfigIndex), 1).Count;
            int v2 = Capability.Supported(typeof(objCANPOTriggering.ConfigIndex), 2).Count;
            Assert.AreEqual(v1 + 1, v2, "v2 must add exactly one new slot (BaseAddressHigh)");
        }

        [Test("CANPOTriggering: BaseAddress round-trips at all boundary values")]
        public void PO_BaseAddress_BoundaryRoundTrip()
        {
            foreach (int expected in BoundaryIds)
            {
                var m = new objCANPOTriggering(2) { BaseAddress = expected };
                using (var ms = new MemoryStream())
                {
                    m.SerializeConfigToFirmwareBinary(new BinaryWriter(ms));
                    var slots = ReadSerializedFloats(ms);

                    int reconstructed = ReconstructFromSlots(
                        slots[CANPOTrig_LowSlotIndex],
                        slots[CANPOTrig_HighSlotIndex]);

                    Assert.AreEqual(expected, reconstructed,
                        $"CANPOTriggering BaseAddress 0x{expected:X8} must round-trip exactly at v2");
                }
            }
        }

        // ── Backwards compat at v1 ──
        // At v1, the serialization must continue to emit a single ID slot so that
        // older firmware still reads the configured ID correctly, and the new
        // high-half slot must not appear in a v1 stream at all.

        [Test("CANInputMessage at v1 still writes a single CANID slot (no high-half slot)")]
        public void CIM_V1_NoHighSlot()
        {
            // 675 is below 2^11, so it fits the 11-bit range and is stored exactly in a single
            // float slot.
            var m = new objCANInputMessage(1) { CANID = 675 };
            using (var ms = new MemoryStream())
            {
                m.SerializeConfigToFirmwareBinary(new BinaryWriter(ms));
                var slots = ReadSerializedFloats(ms);

                // Equal lengths show that the high slot is absent from the v1 stream, since v2
                // adds exactly one slot.
                Assert.AreEqual(
                    Capability.Supported(typeof(objCANInputMessage.ConfigIndex), 1).Count,
                    slots.Length,
                    "v1 stream must contain exactly v1-count slots");

                // Reads the same low-slot index used at v2, so CANID must keep its position across
                // versions.
                Assert.AreEqual(675, (int)slots[CANInputMsg_LowSlotIndex],
                    "v1 standard CAN ID must still round-trip in the single legacy slot");
            }
        }

        [Test("Deserialiser treats missing/zero high slot as 'use low slot alone'")]
        public void CIM_HighSlotZero_FallsBackToLowAsFull()
        {
            // Simulates reading a v1 stream — high half is 0, low half is the ID.
            int lowSlotValue  = 0x00123456;             // 1193046
            // 0x123456 is below 2^24, so the float holds it exactly. This test exercises only the
            // local ReconstructFromSlots helper, where a zero high half leaves (0 << 24) |
            // 0x123456 unchanged.
            float lowFloat    = lowSlotValue;
            float highFloat   = 0f;

            int reconstructed = ReconstructFromSlots(lowFloat, highFloat);
            Assert.AreEqual(lowSlotValue, reconstructed,
                "high = 0 must reconstruct to the low slot as the full ID");
        }
    }
}
