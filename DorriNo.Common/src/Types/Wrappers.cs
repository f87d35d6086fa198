namespace DorriNo.Common.Types
{
    /// <summary>
    /// A single value of type TValue given its own type, so that ids and states of different
    /// owners cannot be mixed up.
    /// </summary>
    public abstract class Wrapper<TSelf, TValue>
    {
        protected Wrapper(TValue value)
        {
            Value = value;
        }

        public TValue Value { get; }

        public override string ToString() => Value?.ToString();
    }

    /// <summary>
    /// A string id of a TOwner; ToString gives the id.
    /// </summary>
    public abstract class StringId<TSelf, TOwner> : Wrapper<TSelf, string> where TSelf : StringId<TSelf, TOwner>
    {
        protected StringId(string id) : base(id) { }

        protected StringId(TSelf other) : base(other.Value) { }
    }

    /// <summary>
    /// An int id of a TOwner.
    /// </summary>
    public abstract class IntId<TSelf, TOwner> : Wrapper<TSelf, int> where TSelf : IntId<TSelf, TOwner>
    {
        protected IntId(int id) : base(id) { }

        protected IntId(IntId<TSelf, TOwner> other) : base(other.Value) { }
    }

    /// <summary>
    /// A version number of a TOwner; a new one is 0.
    /// </summary>
    public abstract class Version<TSelf, TOwner> : Wrapper<TSelf, int> where TSelf : Version<TSelf, TOwner>
    {
        protected Version() : base(0) { }

        protected Version(int version) : base(version) { }

        protected Version(TSelf other) : base(other.Value) { }
    }

    /// <summary>
    /// A wrapped value (e.g. an id) together with its category (e.g. the kind of actor).
    /// </summary>
    public abstract class CategorizedWrapper<TSelf, TCategory, TValue, TWrapper>
        where TSelf : CategorizedWrapper<TSelf, TCategory, TValue, TWrapper> where TWrapper : Wrapper<TWrapper, TValue>
    {
        protected CategorizedWrapper(TCategory category, TWrapper wrapper)
        {
            Category = category;
            Wrapper = wrapper;
        }

        protected CategorizedWrapper(TSelf other) : this(other.Category, other.Wrapper) { }

        public TCategory Category { get; set; }

        public TWrapper Wrapper { get; set; }
    }
}
