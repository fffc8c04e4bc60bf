namespace HangerWorksPro.Settings
{
   /// <summary>
   /// The kind of hanger a rule places: a Revit family hanger or a fabrication one, and whether
   /// one hanger may carry several parallel runs (a rack or trapeze).
   /// </summary>
   public class HangerType
   {
      public string Name { get; set; }
      public bool IsFamilyHanger { get; set; }
      public bool CanSupportMultiRun { get; set; }

      public HangerType Clone()
      {
         return new HangerType()
         {
            Name = this.Name,
            IsFamilyHanger = this.IsFamilyHanger,
            CanSupportMultiRun = this.CanSupportMultiRun
         };
      }

      public override bool Equals(object obj)
      {
         return obj is HangerType other &&
             Name == other.Name &&
             IsFamilyHanger == other.IsFamilyHanger &&
             CanSupportMultiRun == other.CanSupportMultiRun;
      }

      public override int GetHashCode()
      {
         var hashCode = -1283706341;
         hashCode = hashCode * -1521134295 + (Name?.GetHashCode() ?? 0);
         hashCode = hashCode * -1521134295 + IsFamilyHanger.GetHashCode();
         hashCode = hashCode * -1521134295 + CanSupportMultiRun.GetHashCode();
         return hashCode;
      }
   }
}
