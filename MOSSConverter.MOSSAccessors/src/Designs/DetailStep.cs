/*
 * Declares a parameterless delegate type that returns nothing.
 */
namespace MOSSConverter.MOSSAccessors.Designs
{
    public delegate void DetailStep();
}
