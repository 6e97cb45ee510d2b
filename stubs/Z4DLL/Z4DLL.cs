// Stand-in for the US ZIP+4 engine; its members come with the US engine ("addressing 5/8").
namespace Z4DLL
{
}
