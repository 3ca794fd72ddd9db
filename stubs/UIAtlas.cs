// Stand-in for NGUI's atlas, which is only a field type in VLStructs.cs.
public class UIAtlas { }
