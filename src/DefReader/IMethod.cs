/*
 * IMethod applies a parsed call to a definition, given all loaded definitions; IMethodCustom
 * creates such a method from a parser.
 */
using PriraVio.Utility;

namespace PriraVio.DefReader
{
    public interface IMethod
    {
        MethodParser Parser { get; }
        void Invoke(DefValueArray sender, GrowArray<DefValueArray> data);
    }

    public interface IMethodCustom
    {
        string Name { get; }
        IMethod Get(MethodParser parser);
    }
}
