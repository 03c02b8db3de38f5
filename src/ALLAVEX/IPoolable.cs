/*
 * Generic pool contract: Acquire hands out a T, and Release returns it.
 */
namespace ALLAVEX {

    public interface IPoolable<T> {
        T Acquire();

        void Release(T obj);

    }

}
