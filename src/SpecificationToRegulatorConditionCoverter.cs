namespace LorsaRa.Products.WPF
{
    using Products;
    using Products.Regulators;
    using System;
    using System.Windows.Data;
    using LorsaRa.Common.Conditions;
    using LorsaRa.Data;

    public class SpecificationToRegulatorConditionCoverter : IValueConverter
    {
        /// <summary>
        /// One shared converter instance that bindings can reference statically.
        /// </summary>
        public static SpecificationToRegulatorConditionCoverter Instance = new SpecificationToRegulatorConditionCoverter();

        // IValueConverter Members
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Any value that is not an ISpecificationWithRegulator, including null, passes through
            // unchanged.
            var specification = value as ISpecificationWithRegulator;
            if (specification == null)
                return value;
            return CreateCondition(specification);
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }


        // Static Methods
        public static ICondition<Product> CreateCondition(ISpecificationWithRegulator specification)
        {
            // The delegate captures the given specification and is evaluated against each product
            // the condition is asked about.
            return new PredicateCondition<Product>(delegate(Product p)
                {
                    var specificationOfCurrent = p.Specification as ISpecificationBase;
                    // Rejects products whose specification is not an ISpecificationBase, and those
                    // whose specification already has a RegulatedProduct. Only the remaining
                    // specifications are checked by IsValidRegulator.
                    if (specificationOfCurrent == null || specificationOfCurrent.RegulatedProduct != null)
                        return false;
                    return specification.IsValidRegulator(specificationOfCurrent);
                }
            );
        }
    }
}
