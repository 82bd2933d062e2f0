/*
 * A mutable box holding one value; Set replaces it, and the implicit conversion to T reads Get.
 */
namespace selrorex.Utils
{
    public sealed class Ref<T>
    {
        public Ref(T value)
        {
            Get = value;
        }

        public T Get { get; private set; }

        public void Set(T value)
        {
            Get = value;
        }

        public static implicit operator T(Ref<T> reference)
        {
            return reference.Get;
        }
    }
}
