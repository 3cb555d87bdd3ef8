/// <summary>
/// The handler of MyGameManager's game events; they carry no arguments.
/// </summary>
public delegate void Wining();
