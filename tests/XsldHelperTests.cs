/*
 * Checks XsldHelper end to end with xUnit: each test builds JSON experiment content with
 * Newtonsoft.Json or writes it to a file, runs it through the helper and checks the 2.0.0 model
 * that comes back. Each test gets a fresh instance, so the constructor makes a new temporary
 * folder and recording logger, and Dispose deletes the folder. The private builders produce the
 * inputs: one entry named Sample, processing values such as ExclusionIntensityFactor 7 that each
 * version can carry, and the standard group key. The theories trace one behaviour across versions,
 * sample types or experiment types.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BrimerelFisher.UXLibrary.Common;
using BrimerelFisher.UXLibrary.Common.Logging;
using BrimerelFisher.Xcalibur.AcquireX.Contracts.Model;
using BrimerelFisher.Xcalibur.AcquireX.Parts.Helpers;
using Newtonsoft.Json;
using Xunit;

namespace BrimerelFisher.Xcalibur.AcquireX.Parts.Tests;

public class XsldHelperTests : IDisposable
{
    private const string StandardGroup = ConstantStrings.GroupStandardGroupId;

    /// <summary>
    /// xUnit builds a new instance for each test, so this initializer gives every test its own
    /// empty temporary folder.
    /// </summary>
    private readonly string _folder = Directory.CreateTempSubdirectory().FullName;
    /// <summary>
    /// Keeps every LogError message so that tests can check what the helper reported when it
    /// refused content.
    /// </summary>
    private readonly RecordingLogger _logger = new RecordingLogger();
    private readonly XsldHelper _helper;

    public XsldHelperTests()
    {
        _helper = new XsldHelper(_logger);
    }

    public void Dispose()
    {
        Directory.Delete(_folder, true);
    }

    [Fact]
    public void OpenFileToLatestSchema_upgrades_a_1_00_file_into_the_standard_group()
    {
        var path = Path.Combine(_folder, "experiment.json");
        // A null version is written as "Version":null, which exercises a file that names no
        // version.
        File.WriteAllText(path, Experiment0100(null));

        var experiment = _helper.OpenFileToLatestSchema(path);

        Assert.Equal(("Experiment", "2.0.0"), (experiment.ExperimentName, experiment.Version));
        Assert.All(experiment.Injections.Concat(experiment.SequenceGridArray), injection => Assert.Equal(StandardGroup, injection.GroupId));
        var group = Assert.Single(experiment.GroupParametersDictionary, pair => pair.Key == StandardGroup).Value;
        // The 1.00 BlankMethod and MS2Method values are expected to reappear as the group's
        // full-scan and MSn template methods.
        Assert.Equal(("Blank.meth", "MS2.meth"), (group.FullScanMethod, group.MsnTemplateMethod));
        var processing = group.ProcessingParameters;
        Assert.Equal(
            (7, "[M+H]+1;", 15.5, true, 2, 1, 40),
            (processing.ExclusionIntensityFactor, processing.SelectedPreferredIons, processing.ExclusionWindowSeconds,
                processing.AutomaticallyAddIsotopes, processing.ExclusionPeakWindowExtension,
                processing.InclusionPeakWindowExtension, processing.InclusionIntensityFactor));
        // The string form must equal the serialized model form, so the two open methods agree on
        // format.
        Assert.Equal(_helper.Serialize(experiment), _helper.OpenFileToLatestSchemaString(path));
        // A blank path and a path to a missing file are both expected to fail with
        // ArgumentException rather than a file-system exception.
        Assert.Throws<ArgumentException>(() => _helper.OpenFileToLatestSchema(" "));
        Assert.Throws<ArgumentException>(() => _helper.OpenFileToLatestSchemaString(Path.Combine(_folder, "missing.json")));
    }

    /// <summary>
    /// Null and "1.00" go through the 1.00 builder, and every other version goes through the
    /// grouped builder, so each reading path is covered once.
    /// </summary>
    [Theory]
    [InlineData(null)]
    [InlineData("1.00")]
    [InlineData("2.00")]
    [InlineData("V0200")]
    [InlineData("2.0.0.A1")]
    [InlineData("2.0.0.A2")]
    [InlineData("2.0.0")]
    public void DeserializeToLatestSchema_reads_every_version_into_2_0_0(string version)
    {
        var content = Content(version);

        var experiment = _helper.DeserializeToLatestSchema(content);

        Assert.Equal(("Experiment", "2.0.0"), (experiment.ExperimentName, experiment.Version));
        Assert.Equal("Sample", Assert.Single(experiment.Injections).Name);
        Assert.Equal(7, experiment.GroupParametersDictionary[StandardGroup].ProcessingParameters.ExclusionIntensityFactor);
        Assert.Equal(_helper.Serialize(experiment), _helper.DeserializeToLatestSchemaString(content));
    }

    [Fact]
    public void DeserializeLatestSchemaString_reads_content_as_it_stands()
    {
        // Reading as it stands does no upgrade and no name check, so a null name stays null, the
        // version stays "2.0.0.A2" and the stored MzTolerance of 9 survives.
        var experiment = _helper.DeserializeLatestSchemaString(Experiment("2.0.0.A2", name: null));

        Assert.Equal((null, "2.0.0.A2"), (experiment.ExperimentName, experiment.Version));
        Assert.Equal(9, experiment.GroupParametersDictionary[StandardGroup].ProcessingParameters.MzTolerance);
    }

    [Fact]
    public void Serialize_gives_a_string_that_reads_back_to_the_same_experiment()
    {
        var serialized = _helper.Serialize(_helper.DeserializeToLatestSchema(Experiment0100("1.00", sampleType: 2)));

        // Serializing, reading back by either method and serializing again must give the same
        // string, which shows that latest-schema content passes the upgrade path unchanged.
        Assert.Equal(serialized, _helper.Serialize(_helper.DeserializeToLatestSchema(serialized)));
        Assert.Equal(serialized, _helper.Serialize(_helper.DeserializeLatestSchemaString(serialized)));
    }

    [Fact]
    public void Persist_writes_a_new_file_and_replaces_an_existing_one_only_when_allowed()
    {
        var path = Path.Combine(_folder, "persisted.json");
        var first = _helper.DeserializeToLatestSchema(Experiment("2.0.0", name: "First"));
        var second = _helper.DeserializeToLatestSchema(Experiment("2.0.0", name: "Second"));

        _helper.Persist(first, path, false);
        Assert.Equal("First", _helper.OpenFileToLatestSchema(path).ExperimentName);

        // With overwrite false, an existing file is refused, and an empty path is refused even
        // with overwrite true; the next check shows that neither refusal touched the file.
        Assert.Throws<ArgumentException>(() => _helper.Persist(second, path, false));
        Assert.Throws<ArgumentException>(() => _helper.Persist(second, "", true));
        Assert.Equal("First", _helper.OpenFileToLatestSchema(path).ExperimentName);

        _helper.Persist(second, path, true);
        Assert.Equal("Second", _helper.OpenFileToLatestSchema(path).ExperimentName);
    }

    [Fact]
    public void GetLatestExperimentSchemaVersion_is_2_0_0()
    {
        Assert.Equal("2.0.0", _helper.GetLatestExperimentSchemaVersion());
    }

    [Fact]
    public void Default_processing_settings_are_the_helpers_constants_in_order()
    {
        var defaults = _helper.GetDefaultProcessingParameters();

        // The default parameters are expected to take the threshold and mass-tolerance constants
        // read here. The retention-time default of 12 appears in no field, since the latest
        // processing type has none.
        Assert.Equal(
            ("5.00e+4", "5.00e+4", 5, 12),
            (_helper.GetDefaultExclusionListIntensityThreshold(), _helper.GetDefaultInclusionListIntensityThreshold(),
                _helper.GetDefaultMassTolerance(), _helper.GetDefaultRtTolerance()));
        Assert.Equal(
            (3, "[M+H]+1; [M-H]-1;", 10.0, false, 0, 0, 50, "5.00e+4", "5.00e+4", 5),
            (defaults.ExclusionIntensityFactor, defaults.SelectedPreferredIons, defaults.ExclusionWindowSeconds,
                defaults.AutomaticallyAddIsotopes, defaults.ExclusionPeakWindowExtension, defaults.InclusionPeakWindowExtension,
                defaults.InclusionIntensityFactor, defaults.ExclusionListIntensityThreshold,
                defaults.InclusionListIntensityThreshold, defaults.MzTolerance));
    }

    /// <summary>
    /// For SampleType 1, Matrix wins over BlankFromIdBlock, so (1, true, true) gives
    /// MatchingMatrix; BlankFromIdBlock alone gives IdentificationBlank, and neither flag gives
    /// DoeBlank. The sequence-grid entry only tells blanks apart: 1 gives DoeBlank, and 2, 3 or 7
    /// give BioPharmSample.
    /// </summary>
    [Theory]
    [InlineData(1, true, true, AcquireXSampleType.MatchingMatrix, AcquireXSampleType.DoeBlank)]
    [InlineData(1, false, true, AcquireXSampleType.IdentificationBlank, AcquireXSampleType.DoeBlank)]
    [InlineData(1, false, false, AcquireXSampleType.DoeBlank, AcquireXSampleType.DoeBlank)]
    [InlineData(2, false, false, AcquireXSampleType.Standard, AcquireXSampleType.BioPharmSample)]
    [InlineData(3, false, false, AcquireXSampleType.QCSample, AcquireXSampleType.BioPharmSample)]
    [InlineData(7, false, false, AcquireXSampleType.BioPharmSample, AcquireXSampleType.BioPharmSample)]
    public void A_1_00_sample_type_maps_to_the_injection_and_sequence_grid_sample_types(
        int sampleType, bool matrix, bool blankFromIdBlock, AcquireXSampleType injectionType, AcquireXSampleType gridType)
    {
        var experiment = _helper.DeserializeToLatestSchema(Experiment0100("1.00", sampleType: sampleType, matrix: matrix, blankFromIdBlock: blankFromIdBlock));

        Assert.Equal(injectionType, Assert.Single(experiment.Injections).AcquireXSampleType);
        Assert.Equal(gridType, Assert.Single(experiment.SequenceGridArray).AcquireXSampleType);
    }

    [Fact]
    public void A_null_1_00_injection_or_sequence_grid_entry_becomes_a_placeholder()
    {
        // Built by hand because the builder cannot place a null entry in the arrays; Newtonsoft
        // writes each null entry as a JSON null.
        var content = JsonConvert.SerializeObject(new
        {
            ExperimentName = "Experiment", ExperimentType = "TopN", Version = "1.00",
            InjectionArray = new object[] { null }, SequenceGridArray = new object[] { null }
        });

        var experiment = _helper.DeserializeToLatestSchema(content);

        // Each null entry is expected to become an injection named "Null Injection" rather than
        // being dropped or causing a failure.
        Assert.Equal("Null Injection", Assert.Single(experiment.Injections).Name);
        Assert.Equal("Null Injection", Assert.Single(experiment.SequenceGridArray).Name);
    }

    [Fact]
    public void A_2_0_0_A2_injection_keeps_its_text_in_2_0_0()
    {
        // Inserts AdditionalText by string replacement, which relies on the builder writing
        // "Name":"Sample" with no spaces.
        var content = Experiment("2.0.0.A2").Replace("\"Name\":\"Sample\"", "\"Name\":\"Sample\",\"AdditionalText\":\"Note\"");

        Assert.Equal("Note", Assert.Single(_helper.DeserializeToLatestSchema(content).Injections).AdditionalText);
    }

    /// <summary>
    /// 2.00 stores no list thresholds or tolerance, so they are set by type: an empty threshold for
    /// TopN and LabelCount, "5.00e+4" for SWATH and LipidID, and a mass tolerance of 5 except 0 for
    /// LipidID. 2.0.0.A2 keeps its stored "1.00e+3" threshold, but its stored mass tolerance of 9
    /// survives only for LipidID; TopN gets 5.
    /// </summary>
    [Theory]
    [InlineData("2.00", "TopN", "", 5)]
    [InlineData("2.00", "LabelCount", "", 5)]
    [InlineData("2.00", "SWATH", "5.00e+4", 5)]
    [InlineData("2.00", "LipidID", "5.00e+4", 0)]
    [InlineData("2.0.0.A2", "TopN", "1.00e+3", 5)]
    [InlineData("2.0.0.A2", "LipidID", "1.00e+3", 9)]
    public void Upgrade_sets_list_threshold_and_mass_tolerance_by_experiment_type(
        string version, string type, string inclusionListIntensityThreshold, int mzTolerance)
    {
        var experiment = _helper.DeserializeToLatestSchema(Experiment(version, type));

        var processing = experiment.GroupParametersDictionary[StandardGroup].ProcessingParameters;
        Assert.Equal((inclusionListIntensityThreshold, mzTolerance), (processing.InclusionListIntensityThreshold, processing.MzTolerance));
    }

    [Theory]
    [InlineData("1.00")]
    [InlineData("2.00")]
    [InlineData("2.0.0.A1")]
    [InlineData("2.0.0.A2")]
    [InlineData("2.0.0")]
    public void Content_without_an_experiment_name_is_refused_and_logged(string version)
    {
        // 2.0.0 content is included, so the name check applies to the latest schema too, unlike
        // DeserializeLatestSchemaString, which takes a null name.
        Assert.Throws<ArgumentException>(() => _helper.DeserializeToLatestSchema(Content(version, name: null)));
        // Only requires that some logged message names the missing property.
        Assert.Contains(_logger.Errors, error => error.Contains("ExperimentName"));
    }

    [Fact]
    public void Unknown_1_00_experiment_type_is_refused_and_unknown_version_gives_null()
    {
        // An experiment-type name outside the enum makes 1.00 content fail. An unknown version is
        // expected to give null rather than an exception, so callers have to check the result.
        Assert.Throws<ArgumentException>(() => _helper.DeserializeToLatestSchema(Experiment0100("1.00", type: "Unknown")));
        Assert.Null(_helper.DeserializeToLatestSchema(Experiment("3.0.0")));
    }

    private static string Content(string version, string name = "Experiment")
    {
        // Picks the builder by version: null, blank or "1.00" needs the flat 1.00 layout, and any
        // other version needs the grouped layout.
        return string.IsNullOrWhiteSpace(version) || version == "1.00"
            ? Experiment0100(version, name: name)
            : Experiment(version, name: name);
    }

    /// <summary>
    /// A 1.00 experiment with the same entry as its one injection and its one sequence-grid entry.
    /// </summary>
    private static string Experiment0100(
        string version, string type = "TopN", string name = "Experiment", int sampleType = 0, bool matrix = false, bool blankFromIdBlock = false)
    {
        // One anonymous object serves as both the injection and the sequence-grid entry. Both
        // lists start from identical values, so any difference after the upgrade comes from the
        // list the entry was read into.
        var entry = new { Name = "Sample", SampleType = sampleType, Matrix = matrix, BlankFromIdBlock = blankFromIdBlock };
        return JsonConvert.SerializeObject(new
        {
            ExperimentName = name, ExperimentType = type, Version = version,
            InjectionArray = new[] { entry }, SequenceGridArray = new[] { entry },
            ExclusionIntensityFactor = 7, SelectedPreferredIons = "[M+H]+1;", ExclusionWindowSeconds = 15.5, AutomaticallyAddIsotopes = true,
            ExclusionPeakWindowExtension = 2, InclusionPeakWindowExtension = 1, InclusionIntensityFactor = 40,
            BlankMethod = "Blank.meth", MS2Method = "MS2.meth"
        });
    }

    /// <summary>
    /// An experiment of 2.00 or later with one injection in the standard group; each version reads the
    /// processing values it knows.
    /// </summary>
    private static string Experiment(string version, string type = "TopN", string name = "Experiment")
    {
        // SequenceGridArray is left out of this content, so tests built on it check only
        // Injections and the standard group.
        return JsonConvert.SerializeObject(new
        {
            ExperimentName = name, ExperimentType = type, Version = version,
            Injections = new[] { new { Name = "Sample", GroupId = StandardGroup } },
            GroupParametersDictionary = new Dictionary<string, object>
            {
                [StandardGroup] = new
                {
                    FullScanMethod = "Blank.meth",
                    ProcessingParameters = new { ExclusionIntensityFactor = 7, InclusionListIntensityThreshold = "1.00e+3", MzTolerance = 9 }
                }
            }
        });
    }

    private class RecordingLogger : ILogger
    {
        public List<string> Errors { get; } = new List<string>();

        public void LogError(string message)
        {
            Errors.Add(message);
        }
    }
}
