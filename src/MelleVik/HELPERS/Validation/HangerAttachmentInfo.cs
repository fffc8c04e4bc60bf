/*
 * Pairs a HangerAttachment with state kept outside it: who edited it, whether an update is
 * required, and its seismic supports grouped as longitudinal, splayed and transverse.
 */
using MelleVik.MepSystems;
using System.Collections.Generic;
namespace MelleVik.HELPERS.Validation
{
  /// <summary>
  /// Class that contains additional information for a <see cref="MelleVik.MepSystems.HangerAttachment"/>
  /// not stored within that element.
  /// </summary>
  internal class HangerAttachmentInfo
  {
    public HangerAttachmentInfo(HangerAttachment hangerAttachment)
    {
      EditedBy = string.Empty;
      HangerAttachment = hangerAttachment;
      // All three support lists start empty rather than null, so callers can add to them at once
      // without creating them first.
      IsUpdateRequired = false;
      LongitudinalSeismicSupports = new List<SeismicSupport>();
      SplayedSeismicSupports = new List<SeismicSupport>();
      TransverseSeismicSupports = new List<SeismicSupport>();
    }
    public string EditedBy { get; set; }
    public HangerAttachment HangerAttachment { get; private set; }
    public bool IsUpdateRequired { get; set; }
    public List<SeismicSupport> LongitudinalSeismicSupports { get; set; }
    public List<SeismicSupport> SplayedSeismicSupports { get; set; }
    public List<SeismicSupport> TransverseSeismicSupports { get; set; }
  }
}
