/*
 * Enum of tile neighbour connectivity: four-way, eight-way or hexagonal.
 */
namespace InteliMap
{
    public enum Connectivity
    {
        FourWay,
        EightWay,
        Hexagonal
    }

}
