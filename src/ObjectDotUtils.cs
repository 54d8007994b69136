using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Static helpers that derive a cell's size, overlap and speed from its mass. Positions come from
/// transform x and y, and z is ignored.
/// </summary>
public class ObjectDotUtils
{
	//получение координат точек пересечения
	public static List<Vector2> IntersectionPoints(ObjectDot dot1, ObjectDot dot2)
	{
		// The list stays empty when both centres coincide or the circles do not cross.
		// IntersectionMass treats an empty list as one cell lying wholly inside the other.
		List<Vector2> points = new List<Vector2>();
		float x1 = dot1.transform.position.x;
		float y1 = dot1.transform.position.y;
		float x2 = dot2.transform.position.x;
		float y2 = dot2.transform.position.y;
		float r1 = GetRadius(dot1);
		float r2 = GetRadius(dot2);
		//проерка на случай, если кружочки на одной прямой с X
		if (x1 == x2 && y1 != y2)
		{
			float y = ((y2 * y2) - (y1 * y1) + (r1 * r1) - (r2 * r2)) / (2f * (y2 - y1));
			float D = 4f * ((r1*r1) - ((y - y1) * (y - y1)));
			if (D < 0) return points;
			float leftX = x1 - Mathf.Sqrt(D) * 0.5f;
			float rightX = x1 + Mathf.Sqrt(D) * 0.5f;
			points.Add(new Vector2(leftX, y));
			points.Add(new Vector2(rightX, y));
		}
		//проверка, что кружочки на одной прямой с Y
		else if (y1 == y2 && x1 != x2)
		{
			float x = ((x2 * x2) - (x1 * x1) + (r1 * r1) - (r2 * r2)) / (2f * (x2 - x1));
			float D = 4f * ((r1*r1) - ((x - x1) * (x - x1)));
			if (D < 0) return points;
			float lowerY = y1 - Mathf.Sqrt(D) * 0.5f;
			float upperY = y1 + Mathf.Sqrt(D) * 0.5f;
			points.Add(new Vector2(x, lowerY));
			points.Add(new Vector2(x, upperY));
		}
		else
		{
			if (x1 != x2)
			{
				//вывод формулы: уравнение пересечения двух окружностей - находим общие точки
				//перемещаем уравнения друг за другом(выражаем y из второго, вставляем в первое)
				//получаем квадратное уравнение при x - находим дискриминат
				//для нахождения y подставляем формулу нахождения x в уравнение окружности относительно x
				//выражаем y через x и получаем окончательную формулу

                float slope = (y1 - y2) / (x2 - x1);
				// This is the line through both intersection points, obtained by subtracting one
				// circle equation from the other.
				float yIntercept = (((x2 * x2) - (x1 * x1) + (y2 * y2) - (y1 * y1) + (r1 * r1) - (r2 * r2))
                                    / (2 * (x2 - x1))) - x1;
				float A = (slope * slope) + 1;
				float B = -2 * (y1 - slope * yIntercept);
				float C = (yIntercept * yIntercept) + (y1 * y1) - (r1 * r1);
				if ((B * B) - 4 * A * C < 0) return points;
				float D = ((-B) - Mathf.Sqrt((B * B) - 4 * A * C)) / (2 * A);
				float E = ((-B) + Mathf.Sqrt((B * B) - 4 * A * C)) / (2 * A);

				float F_X = ((2 * D * (y1 - y2) + (x2 * x2) - (x1 * x1) + (y2 * y2) - (y1 * y1) + (r1 * r1) - (r2 * r2))) / (2 * (x2 - x1));
				float G_X = ((2 * E * (y1 - y2) + (x2 * x2) - (x1 * x1) + (y2 * y2) - (y1 * y1) + (r1 * r1) - (r2 * r2))) / (2 * (x2 - x1));
				points.Add(new Vector2(F_X, D));
				points.Add(new Vector2(G_X, E));
			}
		}
		return points;
	}

	/// <summary>
	/// The mass is turned into an area with massToUnitSquare, and then r = sqrt(area / π). For
	/// example, with a factor of 1 a mass of π gives a radius of 1.
	/// </summary>
	public static float GetRadius(ObjectDot dot) // получение радиуса кружка
	{
		return Mathf.Sqrt(dot.Mass * Config.massToUnitSquare / Mathf.PI);
	}

    /// <summary>
    /// Same formula for a bare mass. Keep it in step with the overload above.
    /// </summary>
    public static float GetRadius(float mass) // получение радиуса кружка
    {
        return Mathf.Sqrt(mass * Config.massToUnitSquare / Mathf.PI);
    }

    /// <summary>
    /// The overlap area is turned back into mass with unitSquareToMass. With no intersection points
    /// it returns the smaller of the two masses.
    /// </summary>
    public static float IntersectionMass(ObjectDot dot1, ObjectDot dot2) // Вычисление пересечения кружочков по массе
	{
		List<Vector2> points = IntersectionPoints(dot1, dot2);
		if (points.Count == 0)
		{
			return dot1.Mass < dot2.Mass ? dot1.Mass : dot2.Mass;
		}
		float distance = Vector2.Distance(dot1.transform.position, dot2.transform.position);
		float r1 = GetRadius(dot1);
		float r2 = GetRadius(dot2);
		float a1 = Vector2.Angle(points[0] - (Vector2)dot1.transform.position, points[1] - (Vector2)dot1.transform.position) * Mathf.Deg2Rad;
		float a2 = Vector2.Angle(points[0] - (Vector2)dot2.transform.position, points[1] - (Vector2)dot2.transform.position) * Mathf.Deg2Rad;
		float S1 = r1 * r1 * 0.5f * (a1 - Mathf.Abs(Mathf.Sin(a1)));
		float S2 = r2 * r2 * 0.5f * (a2 - Mathf.Abs(Mathf.Sin(a2)));
		float S;
		// When the centre distance is at most the larger radius, the two segment areas are
		// subtracted, smaller-radius segment first. Otherwise they are added.
		if (distance <= Mathf.Max(r1, r2))// вложена функция Max -- первый if или else в зависимости от второго dot-а
		{
			if (r1 < r2)
			{
				S = (S1 - S2); // первый if
			}
			else
			{
				S = (S2 - S1); // else
			}
		}
		else
		{
			S = (S1 + S2);
		}
		return S * Config.unitSquareToMass;
	}

	// получение скорости по массе. Доп. константа velConst (м/с) - скорость честной.

	public static float GetSpeed(ObjectDot dot)
	{
		float min = Config.dotMinSpeed - Config.velConst;
		float max = Config.dotMaxSpeed - Config.velConst;
		float massOffset = (min * Config.dotMaxMass - max * Config.dotMinMass) / (max - min);
		float numerator = min * (Config.dotMaxMass + massOffset);
		return (numerator / (dot.Mass + massOffset)) + Config.velConst;
	}

	/// <summary>
	/// Same formula for a bare mass. Keep it identical to GetSpeed.
	/// </summary>
	public static float GetSpeedForMass(float mass)
	{
		float min = Config.dotMinSpeed - Config.velConst;
		float max = Config.dotMaxSpeed - Config.velConst;
		float massOffset = (min * Config.dotMaxMass - max * Config.dotMinMass) / (max - min);
		float numerator = min * (Config.dotMaxMass + massOffset);
		return (numerator / (mass + massOffset)) + Config.velConst;
	}

	// Проверка касания с едой
	public static bool FoodCollision(ObjectDot dot, ObjectFood food) 
	{
	
		float radius = GetRadius(dot);
		Vector2 posA = dot.transform.position;
		Vector2 posFood = food.transform.position;
		bool collision = false;
		// Food counts as touched once its centre is within the cell radius. The food's own size is
		// not considered.
		if (Vector2.Distance( posA,posFood) <= radius)
		{
			collision = true;
		}

		return collision;
	}

	// Проврека глубокого касания
	public static bool IsInDeepCollision(ObjectDot dot)
	{
		// Only player cells take part. Food, viruses and power-ups never report a deep collision.
		if (dot.IsFood || dot.IsVirus || dot.IsPowerup)
		{
			return false;
		}
		foreach(ObjectDot secondDot in dot.Parent.Dots)
		{
			if (dot.Id == secondDot.Id)
			{
				continue;
			}
			if (secondDot.IsFood)
			{
				continue;
			}
			if (DeepCollision(dot, secondDot))
			{
				return true;
			}
		}
		return false;
	}

	// Проверка глубокого пересечения двух шариков
	public static bool DeepCollision(ObjectDot dotA, ObjectDot dotB)
	{
		float radiusDotA = GetRadius(dotA);
		Vector2 dotAPosition = dotA.transform.position;

		float radiusDotB = GetRadius(dotB);
		Vector2 dotBPosition = dotB.transform.position;
		// Penetration depth is the sum of the radii minus the centre distance. For example, radii
		// 2 and 3 at distance 4 give a depth of 1.
		float deepCircular = radiusDotA + radiusDotB - Vector2.Distance(dotAPosition, dotBPosition);
		return deepCircular >= Config.deepCollisionThreshold;
	}
    
    /// <summary>
    /// Bounding-box test of the cell against the camera view, widened by cameraCollisionOffset.
    /// </summary>
    public static bool InsideCamera(ObjectDot dot)
    {
        Vector2 cameraCenter = Camera.main.transform.position;
        // orthographicSize is half the view height, so it is doubled to get the full height.
        float cameraSize = Camera.main.orthographicSize * 2;
        float cameraSizeX = cameraSize * Camera.main.aspect;
        
        cameraSize += Config.cameraCollisionOffset;
        cameraSizeX += Config.cameraCollisionOffset;
        
        float radius = GetRadius(dot);
        Vector2 pos = dot.transform.position;
        
        return !(cameraCenter.x + cameraSizeX * 0.5f < pos.x - radius ||
                 cameraCenter.x - cameraSizeX * 0.5f > pos.x + radius ||
                 cameraCenter.y + cameraSize * 0.5f < pos.y - radius ||
                 cameraCenter.y - cameraSize * 0.5f > pos.y + radius);
    }
}
