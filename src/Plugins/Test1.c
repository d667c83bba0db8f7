/* The app's native plug-in Test1, loaded by ImgRecog through [DllImport("Test1")]. */
int add(int x, int y)
{
	return x + y;
}
