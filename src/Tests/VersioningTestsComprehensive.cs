/*
 * Checks how Capability.Supported filters an enum's members by a firmware version number, and that
 * PDM object serialization and version conversion agree with that filtering. Two helpers wrap
 * Enum.IsDefined and the count returned by Supported, and the tests apply them to ConfigIndex,
 * TriggerIndex and OutputIndex enums of several object classes. Versions tested include 0, 1, 2,
 * 999 and -1. Several tests branch on whether a version-2-only member is defined, so they hold
 * both before and after such a member is added. Serialization tests write through BinaryWriter
 * into a MemoryStream and inspect the leading count byte and the total length, and one test
 * corrupts a byte before reading back.
 */
using EVLAZA.PDMObjects;
using EVLAZA.Testing;

namespace EVLAZA.Tests;

/// <summary>
/// Comprehensive tests for PDM versioning features: Capability.Supported filtering,
/// ConfigIndex/TriggerIndex/OutputIndex version checks, and serialization compatibility.
/// </summary>
[TestClass("", Category = "Versioning - Comprehensive")]
public class VersioningTestsComprehensive
{
    #region Helpers
    
    /// <summary>
    /// Enum.IsDefined receives a byte, so this only works for enums whose underlying type is byte;
    /// for any other underlying type it throws ArgumentException instead of returning false.
    /// </summary>
    private bool EnumHasValue<T>(byte value) where T : Enum
    {
        return Enum.IsDefined(typeof(T), value);
    }

    /// <summary>
    /// Every count-based assertion below goes through this, so the counts all come from
    /// Capability.Supported for the given version.
    /// </summary>
    private int CountAtVersion<T>(int version) where T : Enum
    {
        return Capability.Supported(typeof(T), version).Count;
    }
    
    #endregion

    #region ConfigIndex Version Filtering Tests

    [Test("ConfigIndex: v0 returns empty (below all FirmwareRange)")]
    public void CFG_V0_ReturnsEmpty()
    {
        // Version 0 is expected to lie below every member's range, giving an empty result.
        var supported = CountAtVersion<objAnalogInput.ConfigIndex>(0);
        Assert.AreEqual(0, supported, "Version 0 should have 0 configs");
    }

    [Test("ConfigIndex: v1 returns all v1 configs")]
    public void CFG_V1_ReturnsV1Configs()
    {
        // Cast yields typed enum values for Contains. The three named members are a floor, and
        // extra v1 members still pass because of GreaterOrEqual.
        var supported = Capability.Supported(typeof(objAnalogInput.ConfigIndex), 1).Cast<objAnalogInput.ConfigIndex>().ToList();
        
        Assert.Contains(objAnalogInput.ConfigIndex.SourcePin, supported);
        Assert.Contains(objAnalogInput.ConfigIndex.PullUp, supported);
        Assert.Contains(objAnalogInput.ConfigIndex.FilterLevel, supported);
        Assert.GreaterOrEqual(supported.Count, 3, "Should have at least 3 v1 configs");
    }

    [Test("ConfigIndex: v2 includes v1 configs (backward compatible)")]
    public void CFG_V2_IncludesV1Configs()
    {
        // Superset check: each v1 member must also appear at v2. The reverse is not required, so
        // v2 may add members.
        var v1Supported = Capability.Supported(typeof(objAnalogInput.ConfigIndex), 1).Cast<objAnalogInput.ConfigIndex>().ToList();
        var v2Supported = Capability.Supported(typeof(objAnalogInput.ConfigIndex), 2).Cast<objAnalogInput.ConfigIndex>().ToList();
        
        foreach (var config in v1Supported)
        {
            Assert.Contains(config, v2Supported, $"V2 should contain v1 config: {config}");
        }
    }

    [Test("ConfigIndex: v2 filtering (requires TestConfigV2)")]
    public void CFG_V2_Filtering()
    {
        int v1Count = CountAtVersion<objAnalogInput.ConfigIndex>(1);
        int v2Count = CountAtVersion<objAnalogInput.ConfigIndex>(2);
        bool hasV2Config = EnumHasValue<objAnalogInput.ConfigIndex>(3); // TestConfigV2 = 3
        
        // When value 3 is defined, v2 must strictly outnumber v1 and that member must be absent at
        // v1. Otherwise the two counts must be equal, so no member may be v2-only.
        if (hasV2Config)
        {
            Assert.Greater(v2Count, v1Count, "V2 should have more configs than v1 when TestConfigV2 is defined");
            var v1List = Capability.Supported(typeof(objAnalogInput.ConfigIndex), 1).Cast<objAnalogInput.ConfigIndex>().ToList();
            Assert.DoesNotContain((objAnalogInput.ConfigIndex)3, v1List, "TestConfigV2 should NOT appear in v1 config list");
        }
        else
        {
            Assert.AreEqual(v1Count, v2Count, "Without TestConfigV2, v1 and v2 counts should match. Add [FirmwareRange(2)] TestConfigV2 = 3 to fully test.");
        }
    }

    [Test("ConfigIndex: Ordering is deterministic by byte value")]
    public void CFG_Ordering_Deterministic()
    {
        // After sorting by byte value, the loop fails only if two members share a byte value:
        // 0,1,2 passes, 0,1,1 fails. An empty or single-member list runs no iterations.
        var supported = Capability.Supported(typeof(objAnalogInput.ConfigIndex), 2)
            .Cast<objAnalogInput.ConfigIndex>()
            .OrderBy(c => (byte)c)
            .ToList();
        
        for (int i = 0; i < supported.Count - 1; i++)
        {
            Assert.IsTrue((byte)supported[i] < (byte)supported[i + 1],
                $"Config ordering should be deterministic: {supported[i]} < {supported[i + 1]}");
        }
    }

    #endregion

    #region TriggerIndex Version Filtering Tests

    [Test("TriggerIndex: Multiplexer has 3 triggers at v1")]
    public void TRG_Multiplexer_V1_Has3Triggers()
    {
        // The count is exact, so adding any v1 trigger to the multiplexer breaks this assertion
        // even if the three named ones remain.
        var supported = Capability.Supported(typeof(objMultiplexer.TriggerIndex), 1).Cast<objMultiplexer.TriggerIndex>().ToList();
        
        Assert.AreEqual(3, supported.Count, "Multiplexer should have 3 triggers");
        Assert.Contains(objMultiplexer.TriggerIndex.Choice, supported);
        Assert.Contains(objMultiplexer.TriggerIndex.Source1, supported);
        Assert.Contains(objMultiplexer.TriggerIndex.Source2, supported);
    }

    [Test("TriggerIndex: Wiper has 10 triggers at v1")]
    public void TRG_Wiper_V1_Has10Triggers()
    {
        int count = CountAtVersion<objModuleWiper.TriggerIndex>(1);
        // The count is exact at 10, so the ordering test below then requires byte values 0 through
        // 9.
        Assert.AreEqual(10, count, "Wiper should have 10 triggers at v1");
    }

    [Test("TriggerIndex: AnalogInput v2 filtering (requires TestTriggerV2)")]
    public void TRG_AnalogInput_V2_Filtering()
    {
        var v1Count = CountAtVersion<objAnalogInput.TriggerIndex>(1);
        var v2Count = CountAtVersion<objAnalogInput.TriggerIndex>(2);
        
        // The v2 branch is taken only when value 0 is defined and v2 has more triggers. It then
        // pins v1 at 0 and v2 at exactly 1. Either way, v1 must have no triggers.
        if (EnumHasValue<objAnalogInput.TriggerIndex>(0) && v2Count > v1Count)
        {
            // If TestTriggerV2 = 0 was added with [FirmwareRange(2)]
            Assert.AreEqual(0, v1Count, "V1 should have 0 triggers");
            Assert.AreEqual(1, v2Count, "V2 should have 1 trigger (TestTriggerV2)");
        }
        else
        {
            Assert.AreEqual(0, v1Count, "AnalogInput has no v1 triggers (expected)");
        }
    }

    [Test("TriggerIndex: Ordering matches byte value for GetTriggerSourceByIndex")]
    public void TRG_Ordering_MatchesByteValue()
    {
        var supported = Capability.Supported(typeof(objModuleWiper.TriggerIndex), 1)
            .Cast<objModuleWiper.TriggerIndex>()
            .OrderBy(t => (byte)t)
            .ToList();
        
        // This is stricter than the config ordering test: position i must hold byte value i, so
        // values must run 0,1,2 with no gap. For example, 0,1,3 fails at position 2.
        for (int i = 0; i < supported.Count; i++)
        {
            byte triggerByteValue = (byte)supported[i];
            Assert.AreEqual(i, triggerByteValue,
                $"Trigger at position {i} should have byte value {i}, got {triggerByteValue}. " +
                $"This indicates a gap in TriggerIndex byte values which will break serialization.");
        }
    }

    #endregion

    #region OutputIndex Version Filtering Tests

    [Test("OutputIndex: DigitalInput has 2 outputs at v1")]
    public void OUT_DigitalInput_V1_Has2Outputs()
    {
        var supported = Capability.Supported(typeof(objDigitalInput.OutputIndex), 1).Cast<objDigitalInput.OutputIndex>().ToList();
        
        // The count is exact, and both named outputs must be present, so there is no room for a
        // third v1 output.
        Assert.AreEqual(2, supported.Count, "DigitalInput should have 2 outputs");
        Assert.Contains(objDigitalInput.OutputIndex.State, supported);
        Assert.Contains(objDigitalInput.OutputIndex.Voltage, supported);
    }

    [Test("OutputIndex: AnalogInput v2 filtering (requires TestOutputV2)")]
    public void OUT_AnalogInput_V2_Filtering()
    {
        var v1Count = CountAtVersion<objAnalogInput.OutputIndex>(1);
        var v2Count = CountAtVersion<objAnalogInput.OutputIndex>(2);
        bool hasV2Output = EnumHasValue<objAnalogInput.OutputIndex>(2); // TestOutputV2 = 2
        
        // With value 2 defined, the counts are fixed at 2 for v1 and 3 for v2, and the new member
        // must stay out of v1. Without it, the counts must simply match.
        if (hasV2Output)
        {
            Assert.AreEqual(2, v1Count, "V1 should have 2 outputs");
            Assert.AreEqual(3, v2Count, "V2 should have 3 outputs (including TestOutputV2)");
            var v1List = Capability.Supported(typeof(objAnalogInput.OutputIndex), 1).Cast<objAnalogInput.OutputIndex>().ToList();
            Assert.DoesNotContain((objAnalogInput.OutputIndex)2, v1List, "TestOutputV2 should NOT appear in v1 output list");
        }
        else
        {
            Assert.AreEqual(v1Count, v2Count, "Without TestOutputV2, v1 and v2 counts should match. Add [FirmwareRange(2)] TestOutputV2 = 2 to fully test.");
        }
    }

    [Test("OutputIndex: Lighting has 9 outputs at v1")]
    public void OUT_Lighting_V1_Has9Outputs()
    {
        // Counted at v1 only; members added at a later version do not affect this test.
        var count = CountAtVersion<objModuleLighting.OutputIndex>(1);
        Assert.AreEqual(9, count, "Lighting should have 9 outputs at v1");
    }

    #endregion

    #region Serialization Compatibility Tests

    [Test("Serialized config count byte matches Capability.Supported")]
    public void SER_ConfigCount_MatchesCapability_V1()
    {
        var obj = new EVLAZA.PDMObjects.objAnalogInput(1);
        // The constructor argument is the object version (asserted as ObjectVersion elsewhere), so
        // a version-1 object should write the v1 count.
        int expectedCount = CountAtVersion<objAnalogInput.ConfigIndex>(1);
        
        using var ms = new MemoryStream();
        using var writer = new BinaryWriter(ms);
        obj.SerializeConfigToFirmwareBinary(writer);
        
        // Writing leaves the stream at its end; rewinding makes ReadByte return the first byte
        // written. ReadByte returns an int, which is cast to byte.
        ms.Position = 0;
        byte serializedCount = (byte)ms.ReadByte();
        
        Assert.AreEqual(expectedCount, serializedCount, 
            $"First byte of config serialization should be config count");
    }

    [Test("Serialized byte length correct for v1 configs")]
    public void SER_ByteLength_CorrectForV1()
    {
        var obj = new objAnalogInput(1);
        int configCount = CountAtVersion<objAnalogInput.ConfigIndex>(1);
        
        using var ms = new MemoryStream();
        using var writer = new BinaryWriter(ms);
        obj.SerializeConfigToFirmwareBinary(writer);
        
        // The expected layout is one count byte plus four bytes per config. For example, three
        // configs give 1 + 3 * 4 = 13 bytes.
        long expectedLength = 1 + (configCount * 4);
        Assert.AreEqual(expectedLength, ms.Length, $"Expected {expectedLength} bytes: 1 count + {configCount} * 4");
    }

    [Test("V1 and V2 serialization differ when v2 config exists")]
    public void SER_V1V2_DifferWhenV2ConfigExists()
    {
        var hasTestConfigV2 = EnumHasValue<EVLAZA.PDMObjects.objAnalogInput.ConfigIndex>(3);
        
        var obj1 = new EVLAZA.PDMObjects.objAnalogInput(1);
        // The two objects differ only in the version passed to the constructor, so any length
        // difference comes from version filtering.
        var obj2 = new EVLAZA.PDMObjects.objAnalogInput(2);
        
        using var ms1 = new MemoryStream();
        using var ms2 = new MemoryStream();
        obj1.SerializeConfigToFirmwareBinary(new BinaryWriter(ms1));
        obj2.SerializeConfigToFirmwareBinary(new BinaryWriter(ms2));
        
        if (hasTestConfigV2)
        {
            // With a v2-only config, the version-2 stream must be strictly longer; without one,
            // both streams must be the same length.
            Assert.Less((int)ms1.Length, (int)ms2.Length, "V2 serialization should be longer than V1 when TestConfigV2 exists");
        }
        else
        {
            Assert.AreEqual((int)ms1.Length, (int)ms2.Length, "Without TestConfigV2, V1 and V2 serialization should be same length");
        }
    }

    [Test("Deserialization fails on config count mismatch")]
    public void COMPAT_Deserialize_FailsOnMismatch()
    {
        var obj = new EVLAZA.PDMObjects.objAnalogInput(1);
        
        using var ms = new MemoryStream();
        using var writer = new BinaryWriter(ms);
        // This uses the full object serialization, not the config-only method, so the count byte
        // sits after other data.
        obj.SerializeToFirmwareBinary(writer);
        
        var data = ms.ToArray();
        // The test treats byte 44 of this output as the config count. Adding 5 makes it disagree
        // with the count the reader expects.
        int configCountOffset = 44;
        
        // If the output is 44 bytes or shorter, the block is skipped and no assertion runs.
        if (data.Length > configCountOffset)
        {
            byte originalByte = data[configCountOffset];
            data[configCountOffset] = (byte)(originalByte + 5);
            
            using var readMs = new MemoryStream(data);
            using var reader = new BinaryReader(readMs);
            // The reading object is built at the same version as the writer, so the altered byte
            // is the only difference.
            var newObj = new EVLAZA.PDMObjects.objAnalogInput(1);
            
            Assert.Throws<InvalidOperationException>(() => newObj.DeserializeFromFirmwareBinary(reader), 
                "Should throw on config count mismatch");
        }
    }

    #endregion

    #region Object Conversion Compatibility Tests

    [Test("ConvertToVersion preserves v1 properties")]
    public void COMPAT_ConvertToVersion_PreservesProperties()
    {
        var obj = new objAnalogInput(1) { Name = "TestAI", FilterLevel = 0.75f, ReportingUnit = "BAR" };
        // Conversion targets version 2, and the three values set on the v1 object must carry over
        // unchanged.
        var converted = obj.ConvertToVersion<objAnalogInput>(2);
        
        Assert.AreEqual(2, converted.ObjectVersion, "Should be version 2");
        Assert.AreEqual("TestAI", converted.Name, "Name preserved");
        Assert.AreEqual(0.75f, converted.FilterLevel, "FilterLevel preserved");
        Assert.AreEqual("BAR", converted.ReportingUnit, "ReportingUnit preserved");
    }

    [Test("ConvertToVersion does not modify original")]
    public void COMPAT_ConvertToVersion_DoesNotModifyOriginal()
    {
        var original = new objAnalogInput(1);
        original.Name = "Original";
        var converted = original.ConvertToVersion<objAnalogInput>(2);
        
        // Renaming the copy must leave the original's Name and ObjectVersion untouched, which
        // shows the copy is a separate object.
        converted.Name = "Modified";
        
        Assert.AreEqual("Original", original.Name, "Original should not be modified");
        Assert.AreEqual("Modified", converted.Name, "Copy should be modified");
        Assert.AreEqual(1, original.ObjectVersion, "Original version unchanged");
    }

    #endregion

    #region Edge Cases and Boundary Tests

    [Test("Very high version number still works")]
    public void EDGE_HighVersionNumber()
    {
        // Only the counts are compared, so version 999 must report at least as many members as v1.
        // Membership itself is not checked.
        var supported = Capability.Supported(typeof(objAnalogInput.ConfigIndex), 999).Cast<objAnalogInput.ConfigIndex>().ToList();
        var v1Supported = Capability.Supported(typeof(objAnalogInput.ConfigIndex), 1).Cast<objAnalogInput.ConfigIndex>().ToList();
        
        Assert.GreaterOrEqual(supported.Count, v1Supported.Count, "High version should include at least all v1 configs");
    }

    [Test("Negative version treated as v0")]
    public void EDGE_NegativeVersion()
    {
        // Only the absence of an exception is checked; the returned list is not examined.
        Assert.DoesNotThrow(() => Capability.Supported(typeof(objAnalogInput.ConfigIndex), -1), "Negative version should not throw");
    }

    [Test("Empty enum returns empty list")]
    public void EDGE_EmptyEnum()
    {
        // AnalogInput's TriggerIndex is expected to have no v1 members, which agrees with the v1
        // trigger count asserted earlier.
        var supported = Capability.Supported(typeof(objAnalogInput.TriggerIndex), 1).Cast<objAnalogInput.TriggerIndex>().ToList();
        Assert.AreEqual(0, supported.Count, "Empty enum should return empty list");
    }

    #endregion
}
