using System;
using Xunit;

namespace ZalviDor.BattleCore.Tests
{
    public class ValueTests
    {
        [Fact]
        public void ResourceTypesPutTheFirstLetterInTheHighByte()
        {
            Assert.Equal(0x56424E00u, ResourceType.DR_RESOURCE_TYPE_VBN);
            Assert.Equal(0x53420000u, ResourceType.DR_RESOURCE_TYPE_SB);
            Assert.Equal(0x59524444u, ResourceType.RESOURCE_TYPE_PLAYERYARAREDEBUG);
            Assert.Equal(0x23535447u, ResourceType.RESOURCE_TYPE_STAGE);
            Assert.Equal(0x1000001Bu, ResourceType.DR_RESOURCE_TYPE_LMA);
            Assert.Equal(0x40000016u, ResourceType.RESOURCE_TYPE_JSON);
        }

        [Fact]
        public void VectorAndMatrixIndexersReadAndWriteEachComponent()
        {
            var v = new Vector();
            for (int i = 0; i < 4; ++i)
                v[i] = i + 1;
            Assert.Equal(new[] { 1f, 2f, 3f, 4f }, new[] { v.x, v.y, v.z, v.w });
            Assert.Throws<IndexOutOfRangeException>(() => v[4]);
            Assert.Throws<IndexOutOfRangeException>(() => v[-1] = 0);

            var m = new Matrix();
            m[2] = v;
            m[3, 1] = 9;
            Assert.Equal(3f, m.vz.z);
            Assert.Equal(9f, m.vw.y);
            Assert.Equal(4f, m[2, 3]);
            Assert.Equal(v, m[2]);
            Assert.Throws<IndexOutOfRangeException>(() => m[4]);
            Assert.Throws<IndexOutOfRangeException>(() => m[0, 4] = 1);
            Assert.Throws<IndexOutOfRangeException>(() => m[-1, 0]);
        }
    }
}
