/// <summary>
/// Tracks vertex, element and offset counts alongside four caller-supplied int and uint buffers.
/// resetForCounting zeroes the counts and detaches every buffer, while initForCreation zeroes them
/// and attaches the given buffers and offset. Both go through init, so the same object serves a
/// pass without buffers and a pass with them.
/// </summary>
public class PrimitiveStorage
{
	public int cntVertex;

	public int cntElem;

	public int cntOffset;

	public unsafe int* baseVertex;

	public unsafe int* baseOffset;

	public unsafe int* baseCnt;

	public unsafe uint* baseColor;

	private uint cntCurrentElemVertex;

	public unsafe void resetForCounting()
	{
		init(null, null, null, null, 0);
	}

	public unsafe void initForCreation(int* baseVertex, int* baseOffset, int* baseCnt, uint* baseColor, int cntOffset)
	{
		init(baseVertex, baseOffset, baseCnt, baseColor, cntOffset);
	}

	private unsafe void init(int* baseVertex, int* baseOffset, int* baseCnt, uint* baseColor, int cntOffset)
	{
		cntElem = 0;
		cntVertex = 0;
		cntCurrentElemVertex = 0u;
		this.baseVertex = baseVertex;
		this.baseOffset = baseOffset;
		this.baseColor = baseColor;
		this.baseCnt = baseCnt;
		this.cntOffset = cntOffset;
	}
}
