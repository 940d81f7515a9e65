/*
 * Builds fixed sets of grid offsets on the X/Z plane, with Y always 0, as fresh arrays or lists on
 * each call. Every pattern starts with the centre at index 0, because new Vector3 entries default
 * to zero and only the later entries are changed. Star_5 adds the four orthogonal neighbours, and
 * Square_9 makes a full 3x3 block. Star_13 and Star_25 are diamonds holding every cell within grid
 * distance |x|+|z| of 2 and 3. Callers can modify the result without affecting later calls.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class PatternGeneration
{
    public enum Type { Square_1, Star_5, Square_9, Star_13, Star_25 };

    public static Vector3[] GetPattern(Type type)
    {
        Vector3[] pattern = null;
        switch (type)
        {
            case Type.Square_1:
                pattern = GenerateSquare1();
                break;
            case Type.Star_5:
                pattern = GenerateStar5();
                break;
            case Type.Square_9:
                pattern = GenerateSquare9();
                break;
            case Type.Star_13:
                pattern = GenerateStar13();
                break;
            case Type.Star_25:
                pattern = GenerateStar25();
                break;
            default:
                break;
        }
        // Stays null for any value outside the five listed types.
        return pattern;
    }

    public static List<Vector3> GetPatternToList(Type type)
    {
        // A null pattern is passed through as null rather than as an empty list.
        List<Vector3> pattern = null;
        Vector3[] patternArray = GetPattern(type);
        if (patternArray != null)
            pattern = patternArray.ToList();
        return pattern;
    }

    static Vector3[] GenerateSquare1()
    {
        Vector3[] pattern = new Vector3[1];
        pattern[0] = new Vector3();
        return pattern;
    }

    static Vector3[] GenerateStar5()
    {
        Vector3[] pattern = new Vector3[5];
        // Entries 1 to 4 are the orthogonal neighbours at distance 1, in the same order as in the
        // larger patterns.
        pattern[1].x++;
        pattern[2].x--;
        pattern[3].z++;
        pattern[4].z--;
        return pattern;
    }

    static Vector3[] GenerateSquare9()
    {
        Vector3[] pattern = new Vector3[9];
        pattern[1].x++;
        pattern[2].x--;
        pattern[3].z++;
        pattern[4].z--;
        // Entries 5 to 8 are the corners, for example (1,0,-1) at index 5.
        pattern[5].x++;
        pattern[5].z--;
        pattern[6].x++;
        pattern[6].z++;
        pattern[7].z++;
        pattern[7].x--;
        pattern[8].z--;
        pattern[8].x--;
        return pattern;
    }

    static Vector3[] GenerateStar13()
    {
        Vector3[] pattern = new Vector3[13];
        // Entries 1 to 8 are the axis cells at distances 1 and 2; entries 9 to 12 are the four
        // diagonals.
        pattern[1].x -= 2;
        pattern[2].x--;
        pattern[3].x++;
        pattern[4].x += 2;
        pattern[5].z -= 2;
        pattern[6].z--;
        pattern[7].z++;
        pattern[8].z += 2;
        pattern[9].x--;
        pattern[9].z--;
        pattern[10].x++;
        pattern[10].z++;
        pattern[11].x++;
        pattern[11].z--;
        pattern[12].x--;
        pattern[12].z++;
        return pattern;
    }

    static Vector3[] GenerateStar25()
    {
        Vector3[] pattern = new Vector3[25];
        pattern[1].x -= 2;
        pattern[2].x--;
        pattern[3].x++;
        pattern[4].x += 2;
        pattern[5].z -= 2;
        pattern[6].z--;
        pattern[7].z++;
        pattern[8].z += 2;
        pattern[9].x--;
        pattern[9].z--;
        pattern[10].x++;
        pattern[10].z++;
        pattern[11].x++;
        pattern[11].z--;
        pattern[12].x--;
        pattern[12].z++;
        // Indices 0 to 12 match Star_13; entries 13 to 24 add the 12 cells at distance 3, such as
        // (3,0,0) and (2,0,1), giving 1+4+8+12 = 25.
        pattern[13].x += 3;
        pattern[14].x -= 3;
        pattern[15].z += 3;
        pattern[16].z -= 3;
        pattern[17].x += 2;
        pattern[17].z ++;
        pattern[18].x += 2;
        pattern[18].z --;
        pattern[19].x -= 2;
        pattern[19].z++;
        pattern[20].x -= 2;
        pattern[20].z--;
        pattern[21].x ++;
        pattern[21].z += 2;
        pattern[22].x++;
        pattern[22].z-=2;
        pattern[23].x--;
        pattern[23].z +=2;
        pattern[24].x--;
        pattern[24].z -= 2;
        return pattern;
    }
}
