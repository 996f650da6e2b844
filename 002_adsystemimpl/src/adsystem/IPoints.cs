namespace adsystem {

public interface IPoints {
}

}
