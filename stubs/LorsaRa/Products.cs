// Stands in for the LorsaRa.Products library, which this repository does not hold; written from this project's calls only.
namespace LorsaRa.Products
{
  using LorsaRa.Common;
  using LorsaRa.Common.PropertyDefinitions;
  using LorsaRa.Data;
  using LorsaRa.Products.Regulators;

  public class Product : ItemWithNameDescription<Product>
  {
    public static readonly IProperty TypeProperty = new Property<Product>("Type", p => p.Type);
    public static readonly IProperty AppearancesProperty = new Property<Product>("Appearances", p => p.Appearances);
    public static readonly IProperty SpecificationProperty = new Property<Product>("Specification", p => p.Specification);

    public string Type { get; set; }

    public MultiCulture<INamedUri> Appearances { get; set; }

    public Specification Specification { get; set; }

    public Group Group { get; set; }

    /// <summary>
    /// A copy that shares what this product holds, except its specification: a specification
    /// belongs to one product, so the copy gets a copy of it.
    /// </summary>
    public Product Clone()
    {
      var copy = (Product)this.MemberwiseClone();
      if (this.Specification != null)
        copy.Specification = this.Specification.Clone();
      return copy;
    }

    /// <summary>
    /// A copy that also copies the appearances this product holds.
    /// </summary>
    public Product DeepClone()
    {
      var copy = this.Clone();
      if (this.Appearances != null)
        copy.Appearances = new MultiCulture<INamedUri>(this.Appearances);
      return copy;
    }
  }

  public interface ISpecificationBase
  {
    Product RegulatedProduct { get; }
  }

  /// <summary>
  /// The specification of one product, with the product it regulates and the one that regulates it.
  /// </summary>
  public class Specification : ISpecificationBase, ISpecificationWithRegulator
  {
    public Product Product { get; private set; }

    public Product RegulatedProduct { get; private set; }

    public Product Regulator { get; private set; }

    public void Set(Product product, Product regulatedProduct, Product regulator)
    {
      this.Product = product;
      this.RegulatedProduct = regulatedProduct;
      this.Regulator = regulator;
    }

    public Specification Clone()
    {
      return (Specification)this.MemberwiseClone();
    }

    /// <summary>
    /// A product never regulates itself.
    /// </summary>
    public bool IsValidRegulator(ISpecificationBase specification)
    {
      return specification != this;
    }
  }
}

namespace LorsaRa.Products.Regulators
{
  public interface ISpecificationWithRegulator
  {
    bool IsValidRegulator(ISpecificationBase specification);
  }
}
