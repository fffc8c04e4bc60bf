namespace BradeLia.Maths.Units
{
    public static class UnitExtensions
    {
        /// <summary> A length of value given in units (feet for the default units). </summary>
        public static Length AsLength(this double value, LengthUnits units = LengthUnits.FractionalFootInches)
            => new Length(value, units);

        /// <summary> A weight of value given in units, shown in displayUnits (None: in units). </summary>
        public static Weight AsWeight(this double value, BRADELIA_WeightUnits units = BRADELIA_WeightUnits.Kilograms, BRADELIA_WeightUnits displayUnits = BRADELIA_WeightUnits.None)
            => new Weight(value, units) { Units = displayUnits == BRADELIA_WeightUnits.None ? units : displayUnits };
    }
}
