// Stands in for the LorsaRa.Common.Conditions library, which this repository does not hold; written from this project's calls only.
namespace LorsaRa.Common.Conditions
{
  using System;

  public interface ICondition
  {
  }

  public interface ICondition<T> : ICondition
  {
    bool IsMatch(T item);
  }

  public class PredicateCondition<T> : ICondition<T>
  {
    private readonly Predicate<T> _predicate;

    public PredicateCondition(Predicate<T> predicate)
    {
      this._predicate = predicate;
    }

    public bool IsMatch(T item)
    {
      return this._predicate(item);
    }
  }
}
