/*
 * Builds rules as small classes and joins them into trees. And, Or and Not wrap this
 * specification, and the one given, in a private node. That node asks its children again on every
 * IsSatisfiedBy call, so it keeps references, never results, and reflects whatever state those
 * rules read at that moment.
 */
namespace Lantedor.SpecificationPattern
{
    /// <summary>A rule a candidate satisfies or not.</summary>
    public interface ISpecification<T>
    {
        bool IsSatisfiedBy(T candidate);
    }

    /// <summary>A specification that combines with others by And, Or and Not.</summary>
    public abstract class CompositeSpecification<T> : ISpecification<T>
    {
        public abstract bool IsSatisfiedBy(T candidate);

        /// <summary>
        /// The result is typed as ISpecification&lt;T&gt;, which has no And, Or or Not, so chaining
        /// further needs a cast back to CompositeSpecification&lt;T&gt;.
        /// </summary>
        public ISpecification<T> And(ISpecification<T> other) { return new AndSpecification(this, other); }
        public ISpecification<T> Or(ISpecification<T> other) { return new OrSpecification(this, other); }
        public ISpecification<T> Not() { return new NotSpecification(this); }

        private sealed class AndSpecification : CompositeSpecification<T>
        {
            private readonly ISpecification<T> m_left, m_right;
            public AndSpecification(ISpecification<T> left, ISpecification<T> right) { m_left = left; m_right = right; }
            /// <summary>
            /// &amp;&amp; short-circuits, and so does || at 226: the right side is never asked once
            /// the left side decides.
            /// </summary>
            public override bool IsSatisfiedBy(T candidate) { return m_left.IsSatisfiedBy(candidate) && m_right.IsSatisfiedBy(candidate); }
        }

        private sealed class OrSpecification : CompositeSpecification<T>
        {
            private readonly ISpecification<T> m_left, m_right;
            public OrSpecification(ISpecification<T> left, ISpecification<T> right) { m_left = left; m_right = right; }
            public override bool IsSatisfiedBy(T candidate) { return m_left.IsSatisfiedBy(candidate) || m_right.IsSatisfiedBy(candidate); }
        }

        private sealed class NotSpecification : CompositeSpecification<T>
        {
            private readonly ISpecification<T> m_inner;
            public NotSpecification(ISpecification<T> inner) { m_inner = inner; }
            public override bool IsSatisfiedBy(T candidate) { return !m_inner.IsSatisfiedBy(candidate); }
        }
    }
}
