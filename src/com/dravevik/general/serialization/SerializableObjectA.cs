/*
 * Declares an empty class with only a parameterless constructor and no fields.
 */
namespace com.dravevik.general.serialization
{
    public class SerializableObjectA
    {
        public SerializableObjectA()
        {

        }
    }
}
