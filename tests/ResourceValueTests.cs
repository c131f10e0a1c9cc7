/*
 * Checks that the string resource activator, given a resource name, yields that resource's text as
 * its value.
 */
namespace LorsaRa.Products.WPF.Tests
{
  using Xunit;

  public class ResourceValueTests
  {
    [Fact]
    public void ActivatorCreatesTheValueOfTheNamedResource()
    {
      var value = new ResourceValue<string>.Activator().CreateObject("Searching");

      Assert.Equal("Searching...", value.Value);
    }
  }
}
