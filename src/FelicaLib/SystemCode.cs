/*
 * Enumerates FeliCa system codes; Edy shares Common's value, and Suica shares Cyberne's.
 */
namespace FelicaLib
{
    enum SystemCode
    {
        Any = 0xffff,
        Common = 0xfe00,

        Suica = 0x0003,  //Suicaは0x0003のようです。
        Edy = 0xfe00,   //Edyは0xfe00のようです。
        Cyberne = 0x0003 //サイバネ領域を読みたいときはこちら
    }
}
